/*
 * Always offers the same fixed product count, gated by an optional verifier: with no verifier it
 * can always generate, otherwise Generate returns null whenever the verifier rejects the product.
 */
using System;

public class PredefinedRewardGenerator : ChestRewardGenerator
{
    private ProductCount _product;
    private Predicate<ProductCount> _verifier;

    public PredefinedRewardGenerator(ProductCount product, Predicate<ProductCount> verifier) : base(null, 0, 0)
    {
        _product = product;
        _verifier = verifier;
    }

    public override Reward Generate(Predicate<Type> filter)
    {
        if (CanGenerate())
        {
            return new Reward(new ProductCount[] { _product });
        }
        return null;
    }

    public bool CanGenerate()
    {
        return _verifier == null || _verifier(_product);
    }
}
