/*
 * Blocking terms-of-service prompt with links to the privacy policy and the terms, plus an accept
 * button. Accept records acceptance before dismissing. OnDismiss quits the application if the
 * current terms are still not accepted, so closing the panel any other way ends the app. Analytics
 * tutorial steps are logged on show, accept and decline.
 */
using UnityEngine;
using UnityEngine.UI;

public class TosAcceptPanel : Panel {
    Text _promptText;
    

    protected override void Awake() {
        base.Awake();

        transform.Find("Wrapper/Accept").GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.OK");
        
        transform.Find("Wrapper/PrivacyPolicy").GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Settings.PrivacyPolicy");
        Utils.SetListener(transform.Find("Wrapper/PrivacyPolicy").GetComponent<Button>().onClick, () => {
            Application.OpenURL(Utils.PRIVACY_POLICY);
        });
        transform.Find("Wrapper/TermsOfService").GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Settings.TermsOfService");
        Utils.SetListener(transform.Find("Wrapper/TermsOfService").GetComponent<Button>().onClick, () => {
            Application.OpenURL(Utils.TERMS_OF_SERVICE);
        });
        _promptText = transform.Find("Wrapper/Text").GetComponent<Text>();
        Utils.SetListener(transform.Find("Wrapper/Accept").GetComponent<Button>().onClick, Accept);
    }

    protected override void ApplyObject(object obj) {
        // The prompt text gets the localized OK label, the same text that Awake puts on the Accept
        // button.
        var text = Utils.GetLocalized("Panel.TOS.New",Utils.GetLocalized("UI.OK"));
        _promptText.text    = text;

        MyGameAnalytics.LogDesign("TUTORIAL_STEP", "0_T_GDPR_panel_shown");
    }
    
    protected override Panel SetDimmedBackground(bool dimmed) {
        // The dimmed argument is ignored, so the background is never dimmed.
        return base.SetDimmedBackground(false);
    }
    
    private void Accept() {
        // Must run before Dismiss, because OnDismiss checks acceptance and would otherwise quit.
        Utils.AcceptCurrentTOS();
        MyGameAnalytics.LogDesign("TUTORIAL_STEP", "0_T_GDPR_Accept");
        Dismiss();
    }

    protected override void OnDismiss() {
        base.OnDismiss();
        
        if (!Utils.IsCurrentTosAccepted()) {
            MyGameAnalytics.LogDesign("TUTORIAL_STEP", "0_T_GDPR_Decline");
            Application.Quit();
        }
    }
    
    public override bool IsInterruptingPanel() {
        return true;
    }
    
    public override bool IsPriorityPanel() {
        return true;
    }
    
    public override bool CanReplace(Panel panel) {
        // Returns false for every panel passed in.
        return false;
    }
}
