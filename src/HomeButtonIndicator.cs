/// <summary>
/// Indicator whose increment adds the product count to the product bank, only while the object
/// itself is active.
/// </summary>
public class HomeButtonIndicator : Indicator
{
    public override void Reset()
    {
    }

    protected override void AnimateIndicator(ProductCount pc)
    {
        GameController.productBank.Add(pc);
    }

    protected override void UpdateAnimation()
    {
    }

    protected override bool CanAnimate()
    {
        return gameObject.activeSelf;
    }
}
