/// <summary>
/// Base class for special products: collecting is always allowed, and each reward shows one sprite
/// unless a subclass overrides this.
/// </summary>
public abstract class SpecialProduct : Product
{

    protected SpecialProduct() { }

    public virtual int GetNumberOfSprites(int amount)
    {
        return 1;
    }

    public override bool CanCollect(int amount)
    {
        return true;
    }

}
