/// <summary>
/// Which game mode is active; Shop and goHome switch on Room versus World.
/// </summary>
public enum ActiveModule
{
	Room,
	World
}
