/*
 * Lists types as rows: each row is a pooled iconic item whose ListItem stores the type and its
 * position and shows that type's sprite in its Icon child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TypeAdapter : ListAdapter<Type> {
    public TypeAdapter(IEnumerable<Type> items) 
    : base(Utils.ToList(items)) 
    { }
    
    protected override ListItem CreateView(int position) {
        GameObject go = ObjectPool.GetObject<GameObject>(
            Prefabs.UI_ICONIC_ITEM);
        // The ListItem component is added when the pooled prefab lacks one.
        return go.GetOrAddComponent<ListItem>();
    }
    
    protected override void PrepareView(int position, ListItem cachedView) {
        cachedView.tagObject = _items[position];
        cachedView.index = position;
        UIController.DisplaySprite(_items[position],
            cachedView.GetCachedComponent<Image>("Icon"));
    }
}
