/*
 * A tool whose only extracted type is carbon, with a product count of one.
 */
using System;
using System.Collections.Generic;

public class Shovel : FarmTool, Miner
{
    public IEnumerable<Type> GetExtractedTypes()
    {
        return new Type[] { typeof(Carbon) };
    }

    public int GetProductCount()
    {
        return 1;
    }
}
