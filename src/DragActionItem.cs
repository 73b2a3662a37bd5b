/// <summary>
/// Plain data pairing an action id with its description text.
/// </summary>
public class DragActionItem
{
    public string description;
    public int actionId;
}
