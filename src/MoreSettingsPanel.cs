/*
 * Wires this panel's buttons, each found by child name, so that three of them open web pages whose
 * addresses are read from the general game params. The restore-purchases button is hooked up only
 * when running as an iPhone player and is hidden on every other platform.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreSettingsPanel : MonoBehaviour {
	private Button _termsOfService;
	private Button _privacyPolicy;
	private Button _parentsGuide;
	private Button _restorePurchases;
	private Button _credits;

	void Awake() {
		_termsOfService = transform.Find("Terms of service").GetComponent<Button>();
		_privacyPolicy = transform.Find("Privacy policy").GetComponent<Button>();
		_parentsGuide = transform.Find("Parent's guide").GetComponent<Button>();
		_restorePurchases = transform.Find("Restore purchases").GetComponent<Button>();
		_credits = transform.Find("Credits").GetComponent<Button>();

		// The URL is looked up when the button is clicked, not in Awake, so a param value that
		// changes later is still picked up.
		_termsOfService.onClick.AddListener(() => {
			Application.OpenURL(Params.GetGeneralGameParam<string>("URL_TERMS_OF_SERVICE"));
		});
		_privacyPolicy.onClick.AddListener(() => {
			Application.OpenURL(Params.GetGeneralGameParam<string>("URL_PRIVACY_POLICY"));
		});
		_parentsGuide.onClick.AddListener(() => {
			Application.OpenURL(Params.GetGeneralGameParam<string>("URL_PARENTS_GUIDE"));
		});
		// On platforms other than the iPhone player, the button's GameObject is deactivated so the
		// option is not shown at all.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_restorePurchases.onClick.AddListener(() => {
				RestorePurchases();
			});
		} else {
			_restorePurchases.gameObject.SetActive(false);
		}
	}

	void RestorePurchases() {
		Debug.Log("Restore purchases");
	}
}
