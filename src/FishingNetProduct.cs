/*
 * Defines nets as products that name the catch product they yield, and what a net actually gives
 * is the ingredient list of that catch type's recipe from RecipesManager. Both nets report the
 * fisherman as their origin, and both catch types return no animation target.
 */
using System;
using UnityEngine;

public abstract class FishingNetProduct : StorageProduct, FishingTool
{
    public abstract Type GetCatchType();
    
    protected FishingNetProduct() { }
    
    public Ingredient[] GetCatchProducts()
    {
        // The contents are set by the recipe registered for the catch type, not by the net class
        // itself.
        Recipe recipe = RecipesManager.GetRecipe(GetCatchType());
        return recipe.ingredients;
    }
}

public class MagicNet : FishingNetProduct
{
    public MagicNet() { }

    public override Type GetCatchType()
    {
        return typeof(MagicNetCatch);
    }

    public override Type GetProductOrigin()
    {
        return typeof(Fisherman);
    }
}


public class MagicNetCatch : Product
{
    public MagicNetCatch() {}
    
    public override Transform GetAnimationTarget()
    {
        return null;
    }
}

public class ProfessionalNet : FishingNetProduct
{
    public ProfessionalNet() { }

    public override Type GetCatchType()
    {
        return typeof(ProfessionalNetCatch);
    }

    public override Type GetProductOrigin()
    {
        return typeof(Fisherman);
    }
}


public class ProfessionalNetCatch : Product
{
    public ProfessionalNetCatch() {}

    public override Transform GetAnimationTarget()
    {
        return null;
    }
}
