/*
 * Loads sprites from Resources by path and defines path constants for HUD, UI, shop and
 * animal-state images. Helpers build paths for language flags and for randomly chosen disco notes.
 */
using UnityEngine;

public static class Sprites
{
    public static Sprite GetSprite(string spritePath)
    {
        // Resources.Load returns null when no sprite exists at the path.
        return Resources.Load<Sprite>(spritePath);
    }

    public static Sprite GetFlagSprite(string language)
    {
        // The language string is appended directly as the file name inside the Language folder.
        return Resources.Load<Sprite>("Sprites/UI/Language/" + language);
    }

    public static Sprite GetRandomNote()
    {
        // The int overload of Random.Range excludes its maximum, so this loads Note1, Note2 or
        // Note3.
        return Resources.Load<Sprite>("Sprites/UI/Disco/Note" + UnityEngine.Random.Range(1, 4));
    }


    public static readonly string HUD_FARM_HAPPINESS_VERY_HAPPY = "Sprites/hud_happiness_level_very_happy";
    public static readonly string HUD_FARM_HAPPINESS_HAPPY = "Sprites/hud_happiness_level_happy";
    public static readonly string HUD_FARM_HAPPINESS_NEUTRAL = "Sprites/hud_happiness_level_neutral";
    public static readonly string HUD_FARM_HAPPINESS_SAD = "Sprites/hud_happiness_level_sad";
    public static readonly string HUD_FARM_HAPPINESS_VERY_SAD = "Sprites/hud_happiness_level_very_sad";

    /// <summary>
    /// These names have no folder prefix, so if passed to GetSprite they resolve from the root of a
    /// Resources folder.
    /// </summary>
    public static readonly string UI_ORDER_WAIT = "scrap_of_truck_card";
    public static readonly string UI_ORDER = "truck_card";
    public static readonly string UI_TAB_ACTIVE = "tab";
    public static readonly string UI_TAB_INACTIVE = "tab_inactive";
    public static readonly string UI_CATEGORY_TAB_ACTIVE = "category_tab_active";
    public static readonly string UI_CATEGORY_TAB_INACTIVE = "category_tab_inactive";

    /// <summary>
    /// This is a folder prefix ending in a slash, meant to have an item name appended.
    /// </summary>
    public static readonly string IAP_ITEM_IMAGE = "Sprites/UI/IAP/Items/";
    public static readonly string RIBBON_POPULAR = "Sprites/UI/IAP/popular";
    public static readonly string RIBBON_BEST = "Sprites/UI/IAP/best_deal";

    public static readonly string HUD_CAPACITY_INDICATOR = "Sprites/UI/hud_capacity_indicator";
    public static readonly string HUD_CAPACITY_INDICATOR_ARROW = "Sprites/UI/hud_capacity_indicator_arrow";

    public static readonly string EMPTY = "Sprites/UI/Panel/Empty";

    public static readonly string STAR_GOLDEN = "Sprites/UI/GoldenStar";

    public static readonly string ANIMAL_STATE_ICON_FUN = "Sprites/UI/Panel/animal_fun";
    public static readonly string ANIMAL_STATE_ICON_ENERGY = "Sprites/UI/Panel/animal_energy";
    public static readonly string ANIMAL_STATE_ICON_HEAL = "Sprites/UI/Panel/animal_health";
    public static readonly string ANIMAL_STATE_ICON_FEED = "Sprites/UI/Panel/animal_fed";
}
