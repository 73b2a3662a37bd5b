/// <summary>
/// A trick a pet knows (Pet.GetTricks).
/// </summary>
public abstract class Trick {
}
