/*
 * Lists ingredients as pooled product-count rows, each showing the ingredient's sprite and the
 * text produced by formatter. ApplyObject expects an IEnumerable of Ingredient, reuses row
 * instances by index and removes any rows left over. formatter falls back to the plain count and
 * is cleared on disable, so a custom one has to be set again before each showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngredientsView : View
{
    public Func<Ingredient, string> formatter;

    private Transform _ingredients;
    private Text _text;

    void Awake()
    {
        _ingredients = transform.Find("Ingredients");
        _text = GetComponentInChildren<Text>();
        _text.text = Utils.GetLocalized("Panel.MissingIngredients");
    }

    protected override void ApplyObject(object obj)
    {
        if (formatter == null)
        {
            formatter = delegate (Ingredient i)
            {
                return i.count.ToString();
            };
        }

        // obj must be an IEnumerable of Ingredient; any other object gives null here.
        IEnumerable<Ingredient> ingredients = obj as IEnumerable<Ingredient>;

        PrefabInstanceCreator creator = new PrefabInstanceCreator(_ingredients, Prefabs.UI_PRODUCT_COUNT_VERTICAL, true);
        int pos = 0;
        foreach (Ingredient ing in ingredients)
        {
            // Rows are reused by position, so the order of the ingredients decides which instance
            // each one fills.
            creator.GetInstance(pos++, delegate (Transform t)
            {
                UIController.DisplaySprite(ing.type, t.GetComponentInChildren<Image>());
                t.GetComponentInChildren<Text>().text = formatter(ing);
            });
        }
        creator.RemoveUnused();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing this keeps a formatter set for one showing from carrying into the next;
        // ApplyObject restores the default when none is set.
        formatter = null;
    }

    public Text text
    {
        get { return _text; }
    }
}
