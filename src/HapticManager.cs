/// <summary>
/// Haptic feedback on touch. The device has no haptic engine here, so the calls do nothing.
/// </summary>
public static class HapticManager
{
    public static void PrepareHapticEngine()
    {
    }

    public static void TriggerImpactLight()
    {
    }
}
