/*
 * A shared palette of read-only Color values for text, bonuses, buttons, building placement quads,
 * scores, collectible and fish rarity tiers, juice types, coin and gem glows, and item states.
 * Some are written as 0–255 channel values divided by 255, the rest directly as 0–1 floats, which
 * is the range Color expects.
 */
using UnityEngine;

public class Colors 
{
    public static readonly Color TEXT_DEFAULT_LIGHT = new Color(255, 255, 255);
    public static readonly Color TEXT_DEFAULT_DARK = new Color(77f / 255, 38f / 255, 14f / 255);

    /// <summary>
    /// For example, 188/255 gives about 0.737 red and 23/255 about 0.090 green.
    /// </summary>
    public static readonly Color BONUS = new Color(188f / 255, 23f / 255, 31f / 255);
    public static readonly Color BONUS_TRUCK = new Color(188f / 255, 0f / 255, 0f / 255);
    public static readonly Color BONUS_TRACTOR = new Color(255f / 255, 237f / 255, 0f / 255);

    public static readonly Color POSITIVE = new Color(177f / 255, 227f / 255, 20f / 255);
    public static readonly Color WARNING = new Color(249f / 255, 195f / 255, 28f / 255);
    public static readonly Color NEGATIVE = new Color(224f / 255, 23f / 255, 41f / 255);
    public static readonly Color POSITIVE_BUTTON = new Color(0f / 255, 216f / 255, 2f / 255);
    public static readonly Color POSITIVE_BUTTON_DARK = new Color(7f / 255, 178f / 255, 17f / 255);
    /// <summary>
    /// Greenish where a placement quad is free and red where it is locked.
    /// </summary>
    public static readonly Color BUILDING_QUAD_FREE = new Color(145f / 255, 255f / 255, 56f / 255);
    public static readonly Color BUILDING_QUAD_LOCKED = new Color(255f / 255, 56f / 255, 56f / 255);
    public static readonly Color SCORE_ME = new Color(44f / 255, 124f / 255, 150f / 255);
    public static readonly Color SCORE = new Color(150f / 255, 96f / 255, 44f / 255);

    /// <summary>
    /// Each rarity tier pairs a darker fill with a lighter or more saturated frame colour.
    /// </summary>
    public static readonly Color COLLECTIBLE_COMMON = new Color(0.36f, 0.36f, 0.36f);
    public static readonly Color COLLECTIBLE_COMMON_FRAME = new Color(0.835f, 0.835f, 0.835f);
    public static readonly Color COLLECTIBLE_RARE = new Color(0.76f, 0.6f, 0.06f);
    public static readonly Color COLLECTIBLE_RARE_FRAME = new Color(1f, 0.855f, 0.407f);
    public static readonly Color COLLECTIBLE_UNIQUE = new Color(0.364f, 0.130f, 0.46f);
    public static readonly Color COLLECTIBLE_UNIQUE_FRAME = new Color(0.815f, 0.168f, 1f);

    public static readonly Color FISH_COMMON = new Color(0.760f, 0.760f, 0.760f);
    /// <summary>
    /// Glow variants carry alpha 0.7 so they blend over what lies behind them, while the base fish
    /// colours use the three-argument constructor's alpha of 1.
    /// </summary>
    public static readonly Color FISH_COMMON_GLOW = new Color(0.760f, 0.760f, 0.760f, 0.7f);
    public static readonly Color FISH_RARE = new Color(0.925f, 0.69f, 0.031f);
    public static readonly Color FISH_RARE_GLOW = new Color(0.98f, 0.823f, 0.494f, 0.7f);
    public static readonly Color FISH_UNIQUE = new Color(0.545f, 0.36f, 0.6f);
    public static readonly Color FISH_UNIQUE_GLOW = new Color(0.89f, 0.274f, 0.894f, 0.7f);

    public static readonly Color JUICE_APPLE = new Color(0.847f, 0.329f, 0.302f);
    public static readonly Color JUICE_CARROT = new Color(0.976f, 0.607f, 0.184f);
    public static readonly Color JUICE_CHERRY = new Color(0.89f, 0.341f, 0.317f);
    public static readonly Color JUICE_PUMPKIN = new Color(0.956f, 0.56f, 0f);
    public static readonly Color JUICE_STRAWBERRY = new Color(0.941f, 0.207f, 0.145f);
    public static readonly Color JUICE_TOMATO = new Color(0.796f, 0.2f, 0.2f);

    public static readonly Color GLOW_COINS = new Color(1f, 0.82f, 0.07f);
    public static readonly Color GLOW_GEMS = new Color(0.89f, 0.25f, 1f);

    /// <summary>
    /// A grey of 45/255, about 0.176 per channel, at half alpha.
    /// </summary>
    public static readonly Color DISABLED_ITEM = new Color(45f / 255f, 45f / 255f, 45f / 255f, 0.5f);

    public static readonly Color NORMAL = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Black at 0.4 alpha, which darkens whatever it covers without hiding it.
    /// </summary>
    public static readonly Color LOCKED = new Color(0f, 0f, 0f, 0.4f);

    public static readonly Color DISABLED = new Color(0.58f, 0.58f, 0.58f);
}
