using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Leaderboard view. Display scores in rows, with first row containing player's score,
/// and following rows containing other players' scores.
/// Individual methods can be overridden, to create friends score display from this view.
/// </summary>
public abstract class LeaderboardView : RecyclerListView {

	private AsyncDataLoader<List<Score>> _loader;
	private AsyncDataLoader<Score> _rankLoader;
	private List<Score> _scores = new List<Score>();
	private Score _myScore;
	private DoubleClickConfirm _clickConfirm;

	protected abstract void LoadScores(Action<List<Score>> callback);
	protected abstract void GetRank(Action<Score> callback);
	protected abstract bool IsMyScore(Score score);

	/// <summary>
	/// Loaders are built here, so GetDataValidTime overrides must not depend on state set after
	/// Awake.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		_loader = new AsyncDataLoader<List<Score>>(LoadScores, GetDataValidTime());
		_rankLoader = new AsyncDataLoader<Score>(GetRank, GetDataValidTime());
		_clickConfirm = new DoubleClickConfirm(Utils.GetLocalized("UI.TapAgainToVisit"));
	}

	/// <summary>
	/// Lifetime handed to both loaders; 120 keeps fetched scores and rank for that long before
	/// another load.
	/// </summary>
	protected virtual int GetDataValidTime() {
		return 120;
	}

	protected int GetLeaderboardLimit() {
		return Params.GetGeneralGameParam<int>("LEADERBOARD_COMPETITION_LIMIT");
	}

	protected override void RequestDataLoad() {
		_loader.GetData(delegate (List<Score> scores) {
			// Tengo que ir a buscar mi Rank a parte
			_rankLoader.GetData(delegate (Score myScore) {
				// A player missing from the list (for example with zero points) is appended from
				// the rank lookup so the own row always shows.
				_myScore = scores.Find(IsMyScore);
				if (_myScore == null) {
					// Vine con 0 puntos asi que no estoy en la lista, pero mi Rank es valido
					scores.Add(myScore);
					_myScore = myScore;
				}

				// Sorting runs before assigning _scores so the list never shows unsorted rows.
				SortScores(scores);

				_scores = scores;
				OnDataAvailable();

				if (IsShowing()) {
					// Deferred one frame so the layout has built rows from the new data before
					// scrolling.
					RunNextFrame(ScrollToMyScore);
				}
			});
		});
	}

	private void ScrollToMyScore() {
		List<object> items = (layout.adapter as ListAdapter<object>).items;
		int pos = Utils.IndexOf(items, item => IsMyScore(item as Score));

		// IndexOf may give a negative index when the player's row is absent; clamped to the top.
		layout.ScrollToPosition(Mathf.Max(0, pos), true);
	}

	protected void OnMyScoreUpdated(long newScore) {		
		// Solo actualizo la lista si tenemos una actualmente
		if (_loader.IsDataValid() && _myScore != null) {
			// Actualizo mi puntaje en tiempo real
			_myScore.score = newScore;
			// Returns the cached list while valid, so the updated score is re-sorted in place.
			_loader.GetData(delegate (List<Score> scores) {
				SortScores(scores);
				RefreshList();
			});
		}
	}

	private void SortScores(List<Score> scores) {
		// Ordeno los puntajes
		scores.Sort();

		int rank = 1;
		scores.ForEach(delegate (Score s) {
			// Entries with a negative rank keep it and are shown as "..."; only ranked entries get
			// consecutive numbers from 1.
			if (s.rank >= 0) s.rank = rank++;
		});
	}

	protected override IEnumerable GetList(object obj) {
		return _scores;
	}

	protected override string GetRowPrefabName() {
		return Prefabs.UI_SCORE_ITEM;
	}

	protected override void OnCreateRow(ListItem row, object forObject) {
		UpdateRow(row);
	}

	protected override void UpdateRow(ListItem item) {
		Score score = item.tagObject as Score;

		// Posicion
		item.GetCachedComponent<Text>("Rank/Text").text = (score.rank >= 0) ? string.Format("{0}.", score.rank) : "...";

		// Avatar
		Image profilePic = item.GetCachedComponent<Image>("Avatar/Image");
		if (profilePic != null) {
			GameController.playerManager.DisplayPicture(score.player, profilePic);
		}

		// Level
		item.GetCachedComponent<Text>("Avatar/FarmLevel/LevelText").text = score.player.level.ToString();

		// Nombre
		item.GetCachedComponent<Text>("Name").text = score.player.name;

		// Puntaje
		item.GetCachedComponent<Text>("Score").text = score.score.ToString();

		// No se puede ver a uno mismo
		item.GetComponent<Selectable>().interactable = !IsMyScore(score);
	}

	public override void OnItemClick(ListItem item) {
		Score score = item.tagObject as Score;
		// Visitar farm del jugador este/clonar
		if (!IsMyScore(score) && _clickConfirm.OnClick(score)) {
			Panel.current.Dismiss();
			GameController.instance.LoadOtherFarm(score.player);
		}
	}
}
