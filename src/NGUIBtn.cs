/// <summary>
/// An event button: a SpongeBtn whose num and numLeft carry the amount of the item it stands for.
/// </summary>
public class NGUIBtn : SpongeBtn {
	public int numLeft;
	public long num;
}
