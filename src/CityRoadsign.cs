/*
 * A clickable road sign that shows a toast with its localized text, replacing the {0} placeholder
 * with the farm name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SmartLocalization;


public class CityRoadsign : ClickableComponent
{
	[SerializeField] private string key;

	public override bool OnClick(PointerEventData eventData)
	{
		string txt = LanguageManager.Instance.GetTextValue(key).Replace("{0}", GameController.farmName);
		UIController.ShowToastMessage(txt);

		return false;
	}
}
