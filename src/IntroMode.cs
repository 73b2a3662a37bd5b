using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Mode of a new farm: once the farm is loaded it plays the intro cutscene, which ends with
/// INTRO_FINISHED. The dog and the cat acting in the intro are brought in for it and leave after.
/// </summary>
public class IntroMode : AdditionalGameMode
{
	private static readonly string INTRO_PREFAB = "Prefabs/UI/IntroSequence";
	private static readonly Type[] INTRO_PETS = { typeof(Dog), typeof(Cat) };

	private readonly List<Pet> _introPets = new List<Pet>();

	protected override void Awake()
	{
		base.Awake();
		Events.Register(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Events.Unregister(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);
	}

	protected override IEnumerator PostInitializeGameMode()
	{
		foreach (Type type in INTRO_PETS)
		{
			if (!GameController.animals.Any(a => type.IsInstanceOfType(a)))
			{
				AddIntroPet(type);
			}
		}
		yield break;
	}

	/// <summary>
	/// The actor is only listed among the farm animals; it is not placed as a pet of the farm, so it
	/// neither lives nor counts as added.
	/// </summary>
	private void AddIntroPet(Type type)
	{
		GameObject o = ObjectPool.GetObject<GameObject>(Prefabs.GetAnimalName(type.Name));
		if (o == null)
		{
			return;
		}
		Pet pet = o.GetComponent<Pet>();
		Transform spawnPoint = GameController.home.rewardSpawnPoint;
		Vector3 origin = spawnPoint != null ? spawnPoint.position : GameController.home.transform.position;
		o.transform.position = pet.movement.PickClearClosePosition(origin);
		o.transform.SetParent(GameController.map.transform, true);
		GameController.animals.Add(pet);
		_introPets.Add(pet);
	}

	protected override void OnGamePostLoad()
	{
		base.OnGamePostLoad();
		RunWhenGameLoaded(LaunchIntro);
	}

	private void LaunchIntro()
	{
		GameObject o = ObjectPool.GetObject<GameObject>(INTRO_PREFAB);
		IntroSequenceController intro = o != null ? o.GetComponent<IntroSequenceController>() : null;
		if (intro == null)
		{
			// Without the cutscene the farm is set up the way a skipped intro leaves it.
			Storage.Init();
			Events.Trigger(GameEvent.Type.INTRO_FINISHED);
			return;
		}
		o.transform.SetParent(UIController.canvas.transform, false);
		intro.LaunchIntro();
	}

	private void OnIntroFinished(GameEvent ev)
	{
		foreach (Pet pet in _introPets)
		{
			if (pet != null)
			{
				pet.Dispose();
			}
		}
		_introPets.Clear();
	}
}
