using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Indicates farmer's level progress
/// </summary>
public class FarmLevelIndicator : ProgressBarIndicator {


    public override void Reset() {
        base.Reset();
        // Also empties the bar, not only the indicator.
        progressBar.SetProgress(0);
    }
}
