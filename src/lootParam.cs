/// <summary>
/// Holds a chance and a min and max value, with no logic.
/// </summary>
public class lootParam
{
	public float chance;

	public float min;

	public float max;
}
