using System;

/// <summary>
/// Game tuning constants that do not come from the parameter sheets.
/// </summary>
public static class Values
{
    // Love: animals show it as hearts, visitors reach their best relation at 5 and above.
    public const int ANIMAL_LOVE_MAX = 5;
    public const int VISITOR_LOVE_MAX = 10;

    // Seconds between two pet life cycles (needs decrease once per cycle).
    public const float ANIMAL_LIFE_CYCLE_PERIOD = 300f;

    // Impact energies (0.5 * mass * speed^2) above which something reacts.
    public const float DEFAULT_HIT_SOUND_IMPACT_ENERGY = 1f;
    public const float ROOF_HIT_SOUND_IMPACT_ENERGY = 2f;
    public const float TREE_SHAKE_IMPACT_ENERGY = 10f;

    // Delays in seconds.
    public const float SHOW_PANEL_ON_START_DELAY = 3f;
    public const float PRODUCT_COLLECT_DELAY = 2f;
    public const float GEMS_CONFIRM_TIMEOUT = 3f;
    public const float NPC_VEHICLES_CYCLE_TIME = 10f;
    public const int MAX_KICK_EVENT_DELAY = 60;
    public static readonly TimeSpan UI_DELAY_BETWEEN_TOAST_MESSAGES = TimeSpan.FromSeconds(2);

    // Rating prompt: at most this many prompts, shown when the collected love crosses a threshold.
    public const int ASK_FOR_RATING_ATTEMPTS_MAX = 3;
    public const int ASK_FOR_RATING_LOVE_AMOUNT = 50;
    public const int ASK_FOR_RATING_LOVE_AMOUNT_2 = 150;
    public const int ASK_FOR_RATING_LOVE_AMOUNT_3 = 300;
    public const int ASK_FOR_RATING_LOVE_AMOUNT_4 = 600;
    public const int ASK_FOR_RATING_LOVE_AMOUNT_5 = 1000;

    // Production queue slots: the basic ones and the most that can be bought.
    public const int PRODUCTION_QUEUE_BASIC_SIZE = 3;
    public const int PRODUCTION_QUEUE_MAX_SIZE = 6;

    // Model steps: storage model every 3 upgrades, home model every 5 farm levels.
    public const int STORAGE_MODEL_UPGRADE_EVERY_LEVEL = 3;
    public const int HOME_UPGRADE_EVERY_FARM_LEVEL = 5;

    public const int ANIMAL_NAME_CHARACTER_LIMIT = 12;
    public const int NPC_VEHICLES_MAX = 3;
    public const int VIP_UNLOCKED_BY_ITEM_NUMBER = 3;
    public const int SELFIE_SIZE = 256;

    // Ranges in world units within which animals hear the sound.
    public const float TOY_SOUND_RANGE = 10f;
    public const float PET_CALL_RANGE = 30f;
}
