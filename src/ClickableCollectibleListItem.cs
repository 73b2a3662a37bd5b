/*
 * A collectible card row whose look, click handler and tooltip depend on the card's metadata in
 * Storage. Decorate pulses and tints cards that have pending metadata, labels them NEW or
 * UNLOCKED, and wires OnCardClick to them. Clicking clears both pending flags, refreshes the
 * parent CollectiblesView's badges and scroll position, and then redecorates the row. The tooltip
 * shows the card's name and progress once the card is revealed, and otherwise shows a generic card
 * hint.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ClickableCollectibleListItem : CollectibleListItem 
{
	private Text 					_unlockedLabel;
	private Text					_newLabel;
	private ButtonTransitionAnimator		_buttonTransitionAnimator;
	string 				cardTitle;
	string				cardDescription;

	public ClickableCollectibleListItem() {} 	

	public override void Decorate( CollectibleProduct cp, bool revealed = false, bool animateProgress = false)
	{
		base.Decorate(cp, revealed, animateProgress);

		Image userActionGlow = 	GetCachedComponent<Image>("Unlocked/UserActionGlow");
		_buttonTransitionAnimator = GetComponent<ButtonTransitionAnimator>();
		_unlockedLabel 	= 		GetCachedComponent<Text>("Unlocked/UnlockedLabel");
		_newLabel 	= 			GetCachedComponent<Text>("Unlocked/NewLabel");

		// Any metadata above NONE marks the card as waiting for the player, which enables the
		// pulse, the coloured glow and the click handler.
		Storage.Metadata	revealState = Storage.collectibles.GetMetadata(_cp.GetType());
		_buttonTransitionAnimator.SetPulseEnabled( revealState > Storage.Metadata.NONE );
		indicator.gameObject.SetActive( !cp.IsUnlocked() );
		if( revealState > Storage.Metadata.NONE ) {
			this.onClick = OnCardClick;
			userActionGlow.color = GetColorForType(_cp.GetType());
			// When both flags are set, WAITING_FOR_REVEAL wins and the NEW label is shown.
			if( Storage.collectibles.HasMetadata(_cp.GetType(), Storage.Metadata.WAITING_FOR_REVEAL) ) {
				_unlockedLabel.gameObject.SetActive(false);
				_newLabel.gameObject.SetActive(true);
				_newLabel.text	= String.Format("{0}",Utils.GetLocalized("UI.New").ToUpper());
			} else if( Storage.collectibles.HasMetadata(_cp.GetType(), Storage.Metadata.WAITING_FOR_COLLECT ) ) {
				_newLabel.gameObject.SetActive(false);
				_unlockedLabel.gameObject.SetActive(true);
				_unlockedLabel.text = 	String.Format("{0}",Utils.GetLocalized("UI.Unlocked!").ToUpper());
			}
				
		} else {
			_unlockedLabel.gameObject.SetActive(false);
			_newLabel.gameObject.SetActive(false);
			// Cards with nothing pending lose the click handler, so an earlier OnCardClick binding
			// no longer fires.
			this.onClick = null;
		}

		if (_cp.IsRevealed()) {
			string subtitle = null;
			if( _cp.IsUnlocked() ) {
				subtitle = Utils.FirstCharToUpper(StringExtensions.Localize("UI.Unlocked!"));
			} else {
				// The cards left are the target minus the stored count; for example, a target of
				// 10 with 7 stored shows 3.
				subtitle = string.Format(Utils.GetLocalized("UI.CardsLeft"), _cp.GetTarget() - _cp.GetStorageCount());
			}
			this.onTooltip = (ListItem i) => Tooltip.Show(base.transform as RectTransform, _cp.GetName(), _cp.GetRoleDescription(),  subtitle);
		} else {
			// The hidden-card tooltip strings are localized once and cached on the row.
			if(cardTitle == null ) {
				cardTitle = Utils.GetLocalized("UI.Card");
				cardDescription = Utils.GetLocalized("UI.GetFromChests");
			}
			this.onTooltip = (ListItem i) => Tooltip.Show(base.transform as RectTransform, cardTitle, cardDescription, null);
		}
	}

	private void OnCardClick(ListItem item) {
		_buttonTransitionAnimator.SetPulseEnabled( false );
		// Both pending flags are removed in one call through a combined bit mask.
		Storage.collectibles.RemoveMetadata(_cp.GetType(), Storage.Metadata.WAITING_FOR_COLLECT | Storage.Metadata.WAITING_FOR_REVEAL);
		CollectiblesView view = GetComponentInParent<CollectiblesView>();
		if(view != null) {
			view.RefreshBadges();
			view.ScrollToUnclaimed();
		}
		// Redecorating re-reads the cleared metadata so the labels, pulse and click handler match
		// the new state.
		Decorate(this._cp, true, false);
	}

}
