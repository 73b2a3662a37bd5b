/*
 * A tool that extracts gold, silver or carbon and reports a product count of five.
 */
using System;
using System.Collections.Generic;

public class Dynamite : FarmTool, Miner
{

    public IEnumerable<Type> GetExtractedTypes()
    {
        return new Type[] { typeof(Gold), typeof(Silver), typeof(Carbon) };
    }

    public int GetProductCount(){
        return 5;
    }
}
