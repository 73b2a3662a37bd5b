/*
 * Hedge plant that shows its WaterSplash particle child for three seconds on every click and
 * reports the click as handled.
 */
using UnityEngine;

public class FarmerHedge : Plant
{
    public FarmerHedge()
    {
    }

	private ParticleSystem _piss;

	protected override void Awake() {
		base.Awake();
		_piss = this.transform.Find("WaterSplash").GetComponent<ParticleSystem>();
	}

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData) {
        base.OnClick(eventData);
		EnableParticles();
		Invoke(DisableParticles, 3f);
		return true;
    }

	private void EnableParticles() {
		// Skips the effect when the WaterSplash child carries no ParticleSystem.
		if(_piss != null) {
			_piss.gameObject.SetActive(true);
			_piss.Play();
		}
	}

	private void DisableParticles() {
		if(_piss != null) {
			_piss.gameObject.SetActive(false);
		}
	}
}
