/*
 * Building that keeps a goal count and shows it on a text mesh inside its model. Each call to
 * Score adds one and redraws the number, and the count is saved after the base building state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FootballCourt : Building {

	private int _score;
	private TextMesh _scoreboard;

	#region implemented abstract members of Building

	protected override void OnModelChanged (GameObject model){
		base.OnModelChanged(model);

		// A model swap brings a new text mesh, so the scoreboard is found again and refreshed to
		// the current score.
		this._scoreboard = this._model.transform.GetComponentInChildren<TextMesh>();
		this.RefreshScoreboard();
	}

	private void RefreshScoreboard(){
		this._scoreboard.text = this._score.ToString();
	}

	public override bool OnClick (PointerEventData eventData){
		// Do nothing for now as click has a seprate purpose
		Debug.Log("Football court building: " + this._score);
		// Returns true without opening a panel.
		return true;
	}

	public override System.Type GetPanelType(){ return null; }

	#endregion

	/// <summary>
	/// Called when a team member scores
	/// </summary>
	public void Score() {
		this._score++;
		RefreshScoreboard();
	}

	public override void WriteState(ES2Writer writer) {
		// The score follows the base state; ReadState reads it in the same order.
		base.WriteState(writer);
		writer.Write(this._score);
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		this._score = reader.Read<int>();
	}

}
