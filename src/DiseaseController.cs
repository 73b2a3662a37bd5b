using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents the single instace of the disease triggered in the pet kingdom
/// regardless of the times it is invoked.
/// </summary>
public class DiseaseController : MonoBehaviour, SerializableObject
{
	private double _targetTime;
	private System.Random _random = new System.Random();

	private void Start() {
		// The first cycle runs 10 seconds after start; the target time is kept for saving.
		_targetTime = Utils.CurrentTimeSeconds() + 10;
		Invoke("Cycle", 10.0f);
	}

	private void Cycle()
	{
		Pet[] pets = FindObjectsOfType<Pet>();
		List<int> possibleIndices = new List<int>(pets.Length);
		for (int i = 0; i < pets.Length; i++) {
			possibleIndices.Add(i);
		}

		if (possibleIndices.Count > 0)
		{
			Pet pet;
			do {
				int index = possibleIndices[_random.Next(possibleIndices.Count)];
				pet = pets[index];
				possibleIndices.Remove(index);

			} while (pet.IsInfected() && possibleIndices.Count > 0);

			if (!pet.IsInfected()) {
				pet.Infect(new Virus());
			}
		}

		Invoke("Cycle", CalculateDelay());
	}

	private int CalculateDelay()
	{
		int min = Params.GetGeneralGameParam<int>("VIRUS_MIN_INFECTION_CYCLE");
		int max = Params.GetGeneralGameParam<int>("VIRUS_MAX_INFECTION_CYCLE");
		// Next excludes max, so the delay is from min to max - 1 seconds.
		int delay = _random.Next(min, max);
		_targetTime = Utils.CurrentTimeSeconds() + delay;
		return delay;
	}

	public void WriteState(ES2Writer writer)
    {
        writer.Write(_targetTime);
    }

    public void ReadState(StateReader reader)
    {
        _targetTime = reader.Read<double>();
		// Calc and set the delay to spawn disease accordantly to the pets life cycle
		int delay = (int)(_targetTime - Utils.CurrentTimeSeconds());
		CancelInvoke("Cycle");
		// The parameter sets the shortest wait after loading, so no infection fires at once after
		// load.
		Invoke("Cycle", Math.Max(Params.GetGeneralGameParam<int>("ANIMAL_NEGATIVE_EVENT_DELAY"), delay));
	}
}
