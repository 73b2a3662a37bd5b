/*
 * Models a score-based global event. It pairs the event's goal scores with treasure chest types,
 * adds up points from matching game events, and exposes the leaderboard id and the score for
 * submission. It is built either from backend event info or from saved state. In the saved case,
 * the virtual ReadState called from the base constructor fills every field. ReadState and
 * WriteState must keep the same field order.
 */
using System.Collections.Generic;
using UnityEngine;

using SmartLocalization;

public class Competition : GlobalEventBase {

	private string _leaderBoard;
	private int _score;
	private List<PersonalGoal> _personalGoals = new List<PersonalGoal>();

	public Competition(GlobalEventInfo ev) : base("Competition", ev) {
		_leaderBoard = ev.leaderboard;
		_personalGoals = GeneratePersonalGoals(ev.goals);
	}

	public Competition(StateReader reader) : base(reader) {

	}

	/// <summary>
	/// Pairs scores with chest types by index and stops at the shorter array, so there are at most
	/// three goals; goals [100, 250] yield a silver goal at 100 and a gold goal at 250, and any
	/// score past the third is dropped.
	/// </summary>
	private List<PersonalGoal> GeneratePersonalGoals(int[] goalScores) {
		List<PersonalGoal> goals = new List<PersonalGoal>();
		System.Type[] chestTypes = new System.Type[] { typeof(TreasureChestSilver), typeof(TreasureChestGold), typeof(TreasureChestPurple)};
		for (int i = 0; i < chestTypes.Length && i < goalScores.Length; i++) {
			goals.Add(new PersonalGoal(goalScores[i], chestTypes[i]));
		}
		return goals;
	}

	public override string GetTitle() {
		return LanguageManager.Instance.GetTextValue(string.Format("GlobalEvent.{0}", action));
	}

	public override string GetDescription() {
		return LanguageManager.Instance.GetTextValue(string.Format("GlobalEvent.{0}.Description", action));
	}

	public override bool Matches (TimedEvent other) {
		return other is Competition && (other as Competition).action == action;
	}

	public virtual ScoreUpdate GetScoreData() {
		ScoreUpdate data = new ScoreUpdate();
		data.score = score;
		data.boardId = leaderBoard;
		return data;
	}

	public virtual bool CanUpdateScore(GameEvent ev) {
		// A train cargo competition also counts each single wagon completion toward its score.
		if (action == GameEvent.Type.TRAIN_CARGO_COMPLETED && ev.type == GameEvent.Type.TRAIN_WAGON_COMPLETED) {
			return true;
		}
		return ev.type == action;
	}

	public virtual void UpdateScore(int score, GameEvent ev) {
		_score += score;
	}

	public string leaderBoard {
		get { return _leaderBoard; }
	}

	public int score {
		get { return _score; }
		protected set { _score = value; }
	}

	public List<PersonalGoal> goals {
		get { return _personalGoals; }
	}

	public override void ReadState (StateReader reader) {
		base.ReadState(reader);
		_leaderBoard = reader.Read<string>();
		_score = reader.Read<int>();
		// The goal count is written before the goals so that the list can be rebuilt with the
		// right length.
		int goalsCount = reader.Read<int>();
		_personalGoals = new List<PersonalGoal>();
		for(int i = 0; i < goalsCount; i++) {
			_personalGoals.Add(new PersonalGoal(reader));
		}
	}

	public override void WriteState (ES2Writer writer) {
		base.WriteState(writer);
		writer.Write<string>(_leaderBoard);
		writer.Write<int>(_score);
		writer.Write<int>(_personalGoals.Count);
		foreach (PersonalGoal goal in _personalGoals) {
			goal.WriteState(writer);
		}

	}
}
