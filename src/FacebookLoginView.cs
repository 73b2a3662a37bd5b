using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

// View for the Facebook Login button panel
public class FacebookLoginView : View {
    // Invoked when this view ends loggin in to facebook
    public Action<FacebookUser> loginCallback = null;

    // ------------------------------------- MONO METHODS --------------------------------------------//
    protected virtual void Awake() {
        _loginButtonGems = transform.Find("FacebookButton").GetComponent<Button>();
        Utils.SetListener(_loginButtonGems.onClick, OnLoginClick);
        
        _loginButtonBlue = transform.Find("FacebookButtonBlue").GetComponent<Button>();
        Utils.SetListener(_loginButtonBlue.onClick, OnLoginClick);
        _loginButtonBlue.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.FacebookLogin");
        
        _gemsIcon = transform.Find("Gems").GetComponent<Image>();
        _fbIcon = transform.Find("FBIcon").GetComponent<Image>();

        transform.Find("Description/Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.Social.FacebookInfo");
        transform.Find("Disclaimer").GetComponent<Text>().text = Utils.GetLocalized("Panel.Social.Disclaimer");
    }

    protected override void OnEnable() {
        base.OnEnable();
        // The reward is read on every enable so that remote changes show up.
        _gemsForLogin = Params.GetGeneralGameParam<int>( "FACEBOOK_GEMS_FOR_LOGIN" );

        bool wasEverLoggedToFacebook = GameController.playerPreferences.wasEverLoggedToFacebook;
        // Accounts that have ever logged in only see the plain blue button, which offers no
        // reward.
        _gemsIcon.gameObject.SetActive(!wasEverLoggedToFacebook);
        _fbIcon.gameObject.SetActive(!wasEverLoggedToFacebook);
        _loginButtonGems.gameObject.SetActive(!wasEverLoggedToFacebook);
        _loginButtonBlue.gameObject.SetActive(wasEverLoggedToFacebook);
        if ( !wasEverLoggedToFacebook ) // Only update it if never logged
            _loginButtonGems.GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Social.GetGems", _gemsForLogin);
    }

    // ---------------------------------- PRIVATE METHODS ---------------------------------------------//
    void OnLoginClick() {
        GameController.playerManager.FacebookLogin(delegate(FacebookUser user) {
            // A failed login, or a repeat login after the callback was consumed, grants nothing.
            if (user != null && loginCallback != null) {
                loginCallback(user);
                loginCallback = null;

                PlayerPreferences prefs = GameController.playerPreferences;
                // The flag is set before collecting, so the reward is one-time per preferences.
                // The amount granted is _gemsForLogin, the amount shown on the button.
                if ( !prefs.wasEverLoggedToFacebook ) { // If now first login, give reward of gems
                    prefs.wasEverLoggedToFacebook = true;
                    Reward reward = new Reward();
                    reward.SetGems( _gemsForLogin );
                    reward.Collect();
                }
            }
        });
    }

    // ---------------------------------------- STATIC METHODS --------------------------------------// 
    protected override void ApplyObject(object obj) {
        GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized("UI.FacebookLogin"));
    }

    // -------------------------------------------- PRIVATE ATTRIBUTES ------------------------------//
    private Button _loginButtonGems;
    private Button _loginButtonBlue;
    private Image _gemsIcon;
    private Image _fbIcon;
    private int _gemsForLogin;
}
