/// <summary>
/// A landmark of the map: the setpiece scene it starts and its label.
/// </summary>
public class tileParam {
	public string scene;
	public string label;
}
