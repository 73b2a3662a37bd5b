/// <summary>
/// A special bird that provides a reward after watching an ad.
/// </summary>
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Clicking opens a gems bubble, and watching a rewarded ad drops the bird's bonus.
/// </summary>
public class AdBird : Bird {
	/// <summary>
	/// UI to create when clicking the bird
	/// </summary>
	private AdRewardBubble _gemsBubble;
	private Transform _glow;
	private Camera _camera;

	protected override void Awake() {
		base.Awake();
		// Glow is looked up once by path and is switched on again on every enable.
		_glow = transform.Find("BirdWrapper/bird/glow");
	}

	protected override void OnEnable() {
		base.OnEnable();
		_camera = Camera.main;
		_glow.gameObject.SetActive(true);
	}

	/// <summary>
	/// A bubble opens only when none is open and a bonus still exists, so repeated clicks do
	/// nothing.
	/// </summary>
	public override bool OnClick(PointerEventData eventData) {

		// Only pop bubble if it's missing (people abused of it xD)
		if(_gemsBubble == null && _bonusItem != null) {
			// If ads are active show rewarded ad bubble otherwise show reward bubble instead
			if( AdManager.instance.IsRewardedAdAvailable() ) {
				ShowGemsRewardBubble();
			} else {
				UIController.ShowToastMessage( "UI.NoAds".Localize() );
			}
		}

		// Consume event anyway (since it's a special object)
		return false;
	}

	/// <summary>
	/// The camera follows the bird while the bubble is open. DismissBubble stops it.
	/// </summary>
	void ShowGemsRewardBubble() {
		UIController.instance.CreatePanel<AdRewardBubble>(Prefabs.UI_AD_REWARD_BUBBLE, (bubble) => {
			// Store reference
			_gemsBubble = bubble;
			_gemsBubble.actionCallback = OnGetReward;
			_gemsBubble.SetTitle( "UI.FreeGems".Localize() )
				.SetItemGlowClor( Colors.GLOW_GEMS )
				.SetItemImage( typeof(Gems) )
				.SetItemText( string.Format("+{0}", _bonusItem.reward.Count<Gems>() ))			// display gems instead of xp
				.SetDismissOutside( true )
				.SetAnchorOffset( 0.5f )
				.SetIgnoreGlobalBehaviour( false )
				.AddDismissListener( p => DismissBubble())
				.Show( this );

		});
			

		CameraController.instance.Follow(GetFollowPosition, true, 1f);
	}

	/// <summary>
	/// Aims at a point 2 cm on screen above the bird, projected onto the ground.
	/// </summary>
	Vector3 GetFollowPosition() {
		Vector3 point = _camera.WorldToScreenPoint(transform.position);
		point.y += Utils.CmToPx(2f);
		return Utils.PointToGround(point);
	}

	/// <summary>
	/// On success it drops the bonus once, flies off and raises AD_WATCHED. On failure it only
	/// dismisses.
	/// </summary>
	void OnGetReward() {
		AdManager.instance.ShowRewardedAd(this, () => {
			_glow.gameObject.SetActive(false);
			// Drop bonus if it still exists
			if(_bonusItem != null) {
				_bonusItem.Drop();
				_bonusItem = null;
			}

			SpeakSound();
			FlyOffIfNeeded();

			Events.Trigger( GameEvent.Type.AD_WATCHED, GetType());
			DismissBubble();
		}, DismissBubble);
	}

	public override void SpeakSound() {
		SoundManager.instance.Play("bird", gameObject);
	}
		
	/// <summary>
	/// Disabling closes any open bubble, so the camera does not keep following a hidden bird.
	/// </summary>
	protected override void OnDisable() {
		base.OnDisable();
		DismissBubble();
	}

	/// <summary>
	/// Null check makes repeated calls harmless, for example from both the ad callback and
	/// OnDisable.
	/// </summary>
	void DismissBubble() {
		if(_gemsBubble != null) {
			_gemsBubble.Dismiss();
			CameraController.instance.StopFollowing();
			_gemsBubble = null;
		}
	}

}
