/// <summary>
/// Holds two strings, scene and label, with no logic of its own.
/// </summary>
public class tileParam
{
	public string scene;

	public string label;
}
