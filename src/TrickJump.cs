/// <summary>
/// Trick with no behaviour of its own beyond Trick.
/// </summary>
public class TrickJump : Trick {
}
