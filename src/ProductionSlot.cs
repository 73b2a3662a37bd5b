/// <summary>
/// One entry of a production queue. It holds a settable recipe, where null means an empty slot, and
/// a read-only expander flag that only the Expander() factory sets.
/// </summary>
public class ProductionSlot
{
    private Recipe _recipe;
    private bool _isExpander;

    public static ProductionSlot Expander()
    {
        var productionSlot = new ProductionSlot();
        productionSlot._isExpander = true;
        return productionSlot;
    }

    public Recipe recipe
    {
        get { return _recipe; }
        set { _recipe = value; }
    }

    public bool isExpander
    {
        get { return _isExpander; }
    }
}
