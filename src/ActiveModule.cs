/// <summary>
/// The village tab that is open; events check it to know where they may happen.
/// </summary>
public enum ActiveModule {
	None,
	Room,
	Outside,
	Path,
	Ship
}
