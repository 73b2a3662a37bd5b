/*
 * Runs queued ValueInterpolators one after another. Run dequeues the next item, hooks its end to
 * call Run again, and then lets the item's callback start it. Items are consumed as they run, so
 * running again needs fresh Adds.
 */
using System.Collections.Generic;
using System.Collections;
using System;

public class CompositeValueInterpolator
{
    private Queue<Item> _interpolators = new Queue<Item>();

    private class Item
    {
        public ValueInterpolator interpolator;
        public Action<ValueInterpolator> executeCallback;
    }

    public CompositeValueInterpolator Add(ValueInterpolator interpolator, Action<ValueInterpolator> executeCallback)
    {
        _interpolators.Enqueue(new Item() { interpolator = interpolator, executeCallback = executeCallback } );
        return this;
    }

    public void Run()
    {
        if (_interpolators.Count > 0)
        {
            Item item = _interpolators.Dequeue();
            // The hook is set before executeCallback, so an interpolation that ends at once still
            // chains to the next item.
            item.interpolator.onTransformationEnd = delegate
            {
                Run();
            };
            item.executeCallback(item.interpolator);
        }
    }
}
