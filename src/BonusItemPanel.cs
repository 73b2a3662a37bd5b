/*
 * Shows a collectible card won as a bonus and reveals it in two taps. ApplyObject resets the
 * reveal flags, fills a hidden title and subtitle, plays the scaling animation and loads a glow
 * effect. The button's first tap loads a reveal glow and flips the card; once OnCardRevealed sets
 * _revealed, the next tap dismisses. OnDismiss cleans the card, clears both flags and returns both
 * particle effects to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusItemPanel : WorldSpacePanel {

	private Button _panelButton;
	private Transform _itemSlot;
	private CollectibleListItem _collectibleListItem;
	private Transform _collectibleItemTransform;
	private CollectibleProduct _cp;
	private bool _isRevealing;
	private bool _revealed;
	private Animator _animator;
	private ParticleSystem _glowParticle;
	private ParticleSystem _revealParticle;
	private Text _subtitle;


	protected override void Awake () {
		base.Awake();

		_title = transform.Find("Title").GetComponent<Text>();
		_subtitle = transform.Find("Subtitle").GetComponent<Text>();
		_itemSlot = transform.Find("ItemSlot").transform;
		_collectibleListItem = _itemSlot.GetComponentInChildren<CollectibleListItem>();
		_collectibleItemTransform = _itemSlot.Find("CollectibleListItem");
		_panelButton = transform.Find("Button").GetComponent<Button>();
		_panelButton.onClick.AddListener( () => {
			DoPanelButtonAction();
		});
		_animator = _itemSlot.GetComponent<Animator>();
	}

	protected override void ApplyObject( object obj ) {
		_revealed = false;
		_isRevealing = false;
		_cp = ( CollectibleProduct ) obj;

		// Below its target count the card reads as new, otherwise as unlocked; 3 stored with a
		// target of 5 gives "UI.NewCard!".
		_title.text = _cp.GetStorageCount() < _cp.GetTarget() ? Utils.GetLocalized("UI.NewCard!") : Utils.GetLocalized("UI.Unlocked!");
		_title.color = CollectibleListItem.GetColorFrameForType( _cp.GetType() );

        if ( _cp is BuildingCollectible ) {
            _subtitle.text = string.Format( Utils.GetLocalized( "BuildingCollectible.Description" ), ((BuildingCollectible)_cp).GetUpgradeLevel() );
        } else if ( _cp is FishingRod ) {
            // Shows the next rod level, so a current level of 2 displays 3.
            _subtitle.text = Utils.GetLocalized( "FishingRodCollectible.Description", FishingRegistry.instance.GetFishingRodLevel( _cp.GetType() ) + 1 );
        } else {
            _subtitle.text = CollectibleProduct.GetTypeCategoryDescription( _cp );
        }

		_title.gameObject.SetActive( false );
		_subtitle.gameObject.SetActive( false );
		_collectibleListItem.transform.position = transform.position;
		_collectibleListItem.Decorate( _cp, false, false );
		_animator.Play( "BonusItemScaling" );

		// The glow is parented without keeping its world position, so it sits at the panel's local
		// origin; the second lambda checks IsShowing().
		ObjectPool.GetObjectAsync<GameObject>( "Prefabs/FX/" + _cp.GetCollectibleType() + "_Glow", o => {
			o.SetActive(true);
			o.transform.SetParent( transform, worldPositionStays:false );
			_glowParticle = o.GetComponent<ParticleSystem>();
		}, o => IsShowing());

		LockAppearance();
	}

	private void DoPanelButtonAction () {
		// Taps during the flip, when _isRevealing is set and _revealed is not, do nothing.
		if ( _revealed ) {
			Dismiss();
		} else if ( !_isRevealing ) {
			RevealCard();
		}
	}

	private void RevealCard () {
		_isRevealing = true;

		ObjectPool.GetObjectAsync<GameObject>( "Prefabs/FX/" + _cp.GetCollectibleType() + "_RevealGlow", o => {
			o.SetActive(true);
			o.transform.SetParent( transform, worldPositionStays:false );
			_revealParticle = o.GetComponent<ParticleSystem>();

			// The animator is off while the card rotates and is turned on again in OnCardRevealed.
			_animator.enabled = false;
			_collectibleListItem.Rotate( OnCardRevealed );
			SoundManager.instance.Play("cardReveal");
		}, o => IsShowing());
	}

	private void OnCardRevealed () {
		_revealed = true;
		_animator.enabled = true;
		_title.gameObject.SetActive( true );
		_subtitle.gameObject.SetActive( true );

		// Unlocked cards also shake and play a separate sound.
		if ( _cp.IsUnlocked() ) {
			Shake();
			SoundManager.instance.Play("cardRevealUnlocked");
		}
	}

	protected override void OnDismiss () {
		base.OnDismiss ();
		_collectibleListItem.Clean();
		_revealed = false;
		_isRevealing = false;
		// Both effects are returned to the pool and their fields nulled, so the next ApplyObject
		// loads fresh ones.
		ObjectPool.DisposeComponent(_glowParticle, 0);
		_glowParticle = null;
		ObjectPool.DisposeComponent(_revealParticle, 0);
		_revealParticle = null;
	}

	public override bool IsPriorityPanel() {
		return true;
	}
}
