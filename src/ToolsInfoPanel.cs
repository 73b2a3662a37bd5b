/*
 * An info panel whose header, formatted once in Awake, shows the hours until the daily farm love
 * reward. Its claim button only dismisses it, and each apply sets the title.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolsInfoPanel : Panel
{
    protected override void Awake()
    {
        base.Awake();
        Text header = transform.Find("Wrapper/Header").GetComponent<Text>();

        header.text = string.Format(Utils.GetLocalized("Panel.VisitorRelationship.Header"), GameController.farmLoveController.hoursToDailyReward);

        Button claimButton = transform.Find("Wrapper/ClaimButton").GetComponent<Button>();
        Utils.SetListener(claimButton.onClick, Dismiss);
    }

    protected override void ApplyObject(object obj)
    {
        SetTitle(Utils.GetLocalized("Panel.LoveInfo.Title"));
    }
}
