/*
 * Keeps a visitor's love score, which is linked both ways to its vehicle, saves and reloads that
 * score, and picks localized phrases by relation level.
 */
using UnityEngine;

public class Person : SerializableObject {
	public Person(string categoryName, FarmVisitor vehicle) {
		_vehicle = vehicle;
		vehicle.person = this;
		_categoryName = categoryName;
	}

	/// <summary>
	/// Love 0 gives level 1, love 1 to 4 gives level 2, and love 5 and up gives level 3.
	/// </summary>
	private int GetRelationLevel() {
		if (_love == 0) {
			return 1;
		}
		if (_love > 0 && _love < 5) {
			return 2;
		}
		return 3;
	}

	public void OnLove(int amount) {
		_love += amount;
		_love = Mathf.Clamp(_love, 0, Values.VISITOR_LOVE_MAX);
	}

	public void WriteState(ES2Writer writer) {
		// This placeholder string is read and skipped by ReadState, which keeps the field order
		// the same in both methods.
		writer.Write<string>(string.Empty);
		writer.Write<int>(_love);
	}

	public void ReadState(StateReader reader) {
		reader.Read<string>();
		_love = reader.Read<int>();
		// This uses integer division: 50 hours with a penalty of 24 costs 2 love, and OnLove keeps
		// the result at zero or above.
		int num = GameController.hoursFromLastPlay / Params.GetGeneralGameParam<int>("ABSENCE_HOURS_LOVE_PENALTY");
		OnLove(-num);
	}

	public string visitorName {
		get {
			return Utils.GetLocalized("Quests.VisitorName." + categoryName);
		}
	}

	public int love {
		get {
			return _love;
		}
	}

	public string categoryName {
		get {
			return _categoryName;
		}
	}

	public FarmVisitor vehicle {
		get {
			return _vehicle;
		}
	}

	public string randomPhrase {
		get {
			// The int overload of Random.Range excludes 4, so the phrase variant is 1, 2 or 3.
			return Utils.GetLocalized(string.Format("Quests.{0}.BubblePhrase.Level{1}.{2}", _categoryName, GetRelationLevel(), Random.Range(1, 4)));
		}
	}

	private FarmVisitor _vehicle;
	private string _categoryName;
	private int _love;
}
