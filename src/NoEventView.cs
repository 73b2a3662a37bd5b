using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clase hija que es el prefab Noevent, el feed que se muestra cuando no hay ningun evento en particular
/// </summary>
public class NoEventView : MessageView {
    protected override void ApplyObject(object obj) {
		// The payload is ignored; this entry always shows the same text and icon.
		SetText(Utils.GetLocalized("Panel.Events.NoEvent"));
		UIController.DisplaySprite("event_icon", GetComponentInChildren<Image>());
	}
}
