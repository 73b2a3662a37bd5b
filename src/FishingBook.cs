/// <summary>
/// Book whose only addition is a private row count set to 1.
/// </summary>
public class FishingBook : Book {
	private int _rows = 1;
}
