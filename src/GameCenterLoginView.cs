/*
 * Shows a localized login button and info text, and on click starts the gaming platform login;
 * only an authenticated result reaches loginCallback, which is then cleared so it fires at most
 * once per assignment.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class GameCenterLoginView : View
{
    public Action<User> loginCallback;

    private Button _loginButton;
    private Text _label;
    
    protected virtual void Awake()
    {
        // The children "LoginButton", "Text" and "Icon" must exist, otherwise Find returns null
        // and Awake throws.
        _loginButton = transform.Find("LoginButton").GetComponent<Button>();
        _loginButton.onClick.SetListener(OnLoginClick);

        // Info
        _label = transform.Find("Text").GetComponent<Text>();

        _loginButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.PlayGamesLogin");
        _label.text = Utils.GetLocalized("Panel.Social.PlayGamesInfo");
        UIController.DisplaySprite("play_games", _loginButton.transform.Find("Icon").GetComponent<Image>());
    }

    private void OnLoginClick()
    {
        GameController.playerManager.GamingPlatformLogin(user =>
        {
            // A failed or cancelled login leaves loginCallback set for the next attempt.
            if (user.IsAuthenticated)
            {
                if (loginCallback != null)
                {
                    loginCallback(user);
                    loginCallback = null;
                }
            }
        }, true);
    }

    protected override void ApplyObject(object obj)
    {
        // None
    }
}
