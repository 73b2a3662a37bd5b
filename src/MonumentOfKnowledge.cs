/*
 * A clickable monument that shows a localized quote as a toast. When English is the default
 * language it picks quote 1 to 4 at random (the upper bound is exclusive); other languages always
 * show quote 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SmartLocalization;


public class MonumentOfKnowledge : ClickableComponent
{
	protected override void OnGameLoaded()
	{
		base.OnGameLoaded();
	}

	public override bool OnClick(PointerEventData eventData)
	{
		int n = 1;
		if (LanguageManager.Instance.defaultLanguage == "en") {
			n = Random.Range(1, 5);
		}
		string txt = LanguageManager.Instance.GetTextValue("City.MonumentOfKnowledge.Quote" + n);
		UIController.ShowToastMessage(txt, transform.position);

		return true;
	}
}
