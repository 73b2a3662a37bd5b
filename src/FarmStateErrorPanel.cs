/*
 * Shows an error about the player's farm state along with support contacts. Awake fills the
 * localized texts and the player id, and wires the social, mail, quit and recover buttons.
 * ApplyObject reports the exception to the backend when the network is available and sets the
 * state marker from the player and the error. Quit dismisses the panel, and dismissing quits the
 * application; Recover opens the recovery code panel instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FarmStateErrorPanel : Panel
{
    PlayerStateMarker _stateErrorMarker;

    protected override void Awake()
    {
        base.Awake();

        transform.Find("Wrapper/Content/Label").GetComponent<Text>().text = Utils.GetLocalized("Panel.FarmState.UnableLong");
        transform.Find("Wrapper/Content/Support").GetComponent<Text>().text = Utils.GetLocalized("Panel.FarmState.ContactSupport");
        transform.Find("Wrapper/Content/PlayerID").GetComponent<Text>().text = GameController.playerManager.playerId;

        transform.Find("Wrapper/Content/Facebook").GetComponent<Button>().onClick.AddListener(() =>
        {
            Utils.OpenURL(Utils.FACEBOOK_PAGE);
        });
        transform.Find("Wrapper/Content/Twitter").GetComponent<Button>().onClick.AddListener(() =>
        {
            Utils.OpenURL(Utils.TWITTER_PAGE);
        });
        transform.Find("Wrapper/Content/Mail").GetComponent<Button>().onClick.AddListener(Contact);

        var button = transform.Find("Wrapper/QuitButton").GetComponent<Button>();
        Utils.SetListener(button.onClick, Dismiss);
        button.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Quit");

        button = transform.Find("Wrapper/RecoverButton").GetComponent<Button>();
        Utils.SetListener(button.onClick, Recover);
        button.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Recover");

        _stateErrorMarker = transform.Find("Wrapper/StateMarker").GetComponent<PlayerStateMarker>();
        ignoreGlobalBehaviour = true;
    }

    protected override void ApplyObject(object obj)
    {
        Exception error = obj as Exception;
        // An object that is not an Exception skips the report but still reaches the marker as a
        // null error.
        if (error != null && BackendManager.isNetworkAvailable)
        {
            Backend.instance.ReportError(error.ToString());
        }

        _stateErrorMarker.SetState(PlayerStateMarker.ResolveState(GameController.playerManager.player, error));
    }

    void Contact()
    {
        // The email carries the panel's current object as the exception, which is null when the
        // object is not one.
        Utils.SendEmail(true, _object as Exception);
    }

    void Recover()
    {
        UIController.instance.ShowRecoveryCodePanel();
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        Application.Quit();
    }
}
