/*
 * Represents a timed sale that lowers the price of a set of IAP ids by the fraction priceDrop. It
 * is built from IAPSaleInfo or from saved state. IsOnSale checks a single id against the set, and
 * the title and description are localized keys built from the sale type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPSale : TimedEvent
{
    private string _saleType;
    private HashSet<string> _iapIds;
    private float _priceDrop;

    public IAPSale(IAPSaleInfo info) : base(string.Empty)
    {
        _saleType = info.saleType;
        _startTime = Utils.ParseDate(info.startDate);
        _endTime = Utils.ParseDate(info.endDate);
        _priceDrop = info.priceDrop;
        _iapIds = new HashSet<string>(info.iapIds);
    }

    public IAPSale(StateReader reader) : base(string.Empty)
    {
        ReadState(reader);
    }


    public override string GetDescription()
    {
        return Utils.GetLocalized($"IAPSale.{_saleType}.Description", priceDropPercent);
    }

    public override string GetTitle()
    {
        return Utils.GetLocalized($"IAPSale.{_saleType}");
    }

    public override bool Matches(TimedEvent other)
    {
        if (other is IAPSale)
        {
            IAPSale sale = other as IAPSale;
            // Sales match when price drop, start time and id sets agree; SequenceEqual compares
            // the ids in enumeration order.
            return _priceDrop == sale._priceDrop && _iapIds.SequenceEqual(sale._iapIds) && _startTime == sale._startTime;

        }
        return false;
    }

    public bool IsOnSale(string iapId)
    {
        return _iapIds.Contains(iapId);
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        writer.Write(_saleType);
        writer.Write(_priceDrop);
        // The count goes first so ReadState knows how many ids follow.
        writer.Write(_iapIds.Count);
        _iapIds.ForEach(id => writer.Write(id));
    }


    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        _saleType = reader.Read<string>();
        _priceDrop = reader.Read<float>();
        _iapIds = new HashSet<string>();
        int iapCount = reader.Read<int>();
        for (int i = 0; i < iapCount; i++)
        {
            _iapIds.Add(reader.Read<string>());
        }
    }

    public float priceDrop => _priceDrop;
    /// <summary>
    /// A priceDrop of 0.25 gives 25, which GetDescription passes to the localized text.
    /// </summary>
    public int priceDropPercent => Mathf.RoundToInt(_priceDrop * 100);
}

/// <summary>
/// Plain data read by the first constructor; its dates are strings parsed with Utils.ParseDate.
/// </summary>
[System.Serializable]
public class IAPSaleInfo
{
    public string saleType;
    public string startDate;
    public string endDate;
    public float priceDrop;
    public string[] iapIds;
}
