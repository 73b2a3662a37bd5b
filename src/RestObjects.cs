/*
 * Score sorts highest first; ScoreUpdate carries a new score for a board and player.
 */
using System;
using UnityEngine.Networking;
using CielaSpike;
using DateTime = System.DateTime;

[Serializable]
public class Score : IComparable<Score>
{
	public long score;
	public int rank;
	public Player player;
	public int[] detailedScore;

	/// <summary>
	/// Negative scores are shifted by int.MaxValue, e.g. -5 becomes 2147483642, which places them
	/// above ordinary positive scores.
	/// </summary>
	long comparableScore
	{ get { return score < 0 ? int.MaxValue + score : score;} }
	#region IComparable implementation
	/// <summary>
	/// Returns -1 when this score is higher, so sorting gives descending order.
	/// </summary>
	public int CompareTo (Score other)
	{
		if (comparableScore > other.comparableScore)
			return -1;
		if (comparableScore < other.comparableScore)
			return 1;
		return 0;
	}
	#endregion
}

[Serializable]
public class ScoreUpdate
{
	public string boardId;
	public string playerId;
	public long score;
	public int[] detailedScore;

	public ScoreUpdate ()
	{
	}
}
