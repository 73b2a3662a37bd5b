/// <summary>
/// Progress bar indicator with clamping turned off and a three-second animation.
/// </summary>
public class CollectibleItemIndicator : ProgressBarIndicator
{
    protected override void Awake()
    {
        base.Awake();
        _disableClamp = true;
    }

    protected override float GetAnimationDuration()
    {
        return 3f;
    }
}
