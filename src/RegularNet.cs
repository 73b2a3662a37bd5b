/*
 * Net product whose catch type is RegularNetCatch and whose origin type is Fisherman.
 */
using System;

public class RegularNet : FishingNetProduct
{
    public RegularNet() { }

    public override Type GetCatchType()
    {
        return typeof(RegularNetCatch);
    }

    public override Type GetProductOrigin()
    {
        return typeof(Fisherman);
    }
}
