using UnityEngine;
using System;

public class Virus : SerializableObject
{
	private readonly int _maxLifeCycles;
	private int _lifeCycles;
	private GameObject _infectionObject;

	public GameObject infectionObject {
		get {
			return _infectionObject;
		}
	}

	public Virus() {
		// Only this constructor sets the maximum; the other one relies on it through this().
		_maxLifeCycles = Params.GetGeneralGameParam<int>("VIRUS_MAX_LIFE_CYCLES");
	}

	/// <summary>
	/// this() here runs Virus() first, so _maxLifeCycles is set from the game params.
	/// </summary>
	public Virus(GameObject infectionSign) : this() {
		_infectionObject = infectionSign;
	}

	public bool IsAlive() {
		return _lifeCycles < _maxLifeCycles;
	}

    public void Harm(Pet animal)  {
		// Each cycle costs 0.001 health; the state setter keeps health from going below 0.
		animal.state.health -= 0.001f;
        _lifeCycles++;

        if (!IsAlive()) {
            Die();
        }
    }

    public void Die()
    {
		UnityEngine.Object.Destroy(_infectionObject);
	}

	public void WriteState(ES2Writer writer)
	{
		writer.Write(_lifeCycles);
		// Save time is stored so offline time can be applied on load.
		writer.Write(Utils.CurrentTimeSeconds());
	}

	public void ReadState(StateReader reader) {
		_lifeCycles = reader.Read<int>();
		double previousTimeSeconds = reader.Read<double>();
		// Boost the proper time the pet would have been alive if it had been
		// running during this time.
		double secondsFromLastPlay = Utils.CurrentTimeSeconds() - previousTimeSeconds;
		// Offline time raises the count by one per full period missed, never below zero.
		_lifeCycles = Math.Max(0, _lifeCycles + (int)(secondsFromLastPlay / Values.ANIMAL_LIFE_CYCLE_PERIOD));
	}
}
