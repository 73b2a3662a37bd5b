/*
 * Plays or stops a house's chimney smoke for the owner named in the inspector. After loading,
 * smoke runs unless a daily quest of the owner's category is active. Afterwards, a quest event for
 * that owner turns the smoke on for VISITOR_AT_HOME and off for QUEST_STARTED. The event handler
 * is unregistered in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CityHouseSmoke : LazyMonoBehaviour
{
	[SerializeField] private string _ownerName;

	private ParticleSystem _smokeParticles;

	protected override void Awake()
	{
		base.Awake();

		_smokeParticles = transform.GetComponentInChildren<ParticleSystem>();

		Events.Register(SetSmoke, GameEvent.Type.VISITOR_AT_HOME, GameEvent.Type.QUEST_STARTED);
	}

	protected override void OnGameLoaded()
	{
		base.OnGameLoaded();

		SetParticlesActive(!GameController.dailyQuests.IsQuestWithCategoryActive(_ownerName));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Events.Unregister(SetSmoke, GameEvent.Type.VISITOR_AT_HOME, GameEvent.Type.QUEST_STARTED);
	}

	private void SetSmoke(GameEvent ev)
	{
		// Only two event types are registered, so any type other than VISITOR_AT_HOME here is
		// QUEST_STARTED and stops the smoke.
		bool active = ev.type == GameEvent.Type.VISITOR_AT_HOME;
		// Events whose payload is not a Quest, or whose quest belongs to another owner's category,
		// are ignored.
		if (ev.GetObject() is Quest && ev.GetObject<Quest>().categoryName.Equals(_ownerName)) {
			SetParticlesActive(active);
		}
	}

	private void SetParticlesActive(bool active)
	{
		if (active) {
			_smokeParticles.Play();
		} else {
			_smokeParticles.Stop();
		}
	}
}
