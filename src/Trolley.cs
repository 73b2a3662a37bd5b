/*
 * Clickable cart that adds one storage item per mine good's type when clicked, then destroys
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Trolley : ClickableComponent
{
	private IEnumerable<MineGood> _goods;

	public override bool OnClick (PointerEventData eventData)
	{
		foreach (var g in _goods) {
			Storage.Add (g.GetType ());
		}

		Destroy (this.gameObject);
		return true;
	}

	public IEnumerable<MineGood> goods { get { return this._goods; } set{ this._goods = value; } }
}
