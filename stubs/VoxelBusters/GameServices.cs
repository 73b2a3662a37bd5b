// Stand-in for VoxelBusters game services (VoxelBusters.NativePlugins): no gaming platform here, the local user is never signed in and every request answers failure.
using System;

namespace VoxelBusters.NativePlugins
{
	public enum eLeaderboardUserScope { GLOBAL }
	public enum eLeaderboardTimeScope { ALL_TIME }
	public enum eLeaderboardPageDirection { NEXT }

	public class User
	{
		public virtual string Identifier { get { return null; } }
		public virtual string Alias { get { return null; } }
	}

	public class LocalUser : User
	{
		public delegate void AuthenticationCompletion(bool success, string error);

		public virtual bool IsAuthenticated { get { return false; } }

		public virtual void Authenticate(AuthenticationCompletion onCompletion)
		{
			if (onCompletion != null)
				onCompletion(false, GameServices.Unavailable);
		}
	}

	public class Score
	{
		public delegate void ReportScoreCompletion(bool success, string error);

		public virtual User User { get; protected set; }
		public virtual long Value { get; protected set; }
		public virtual int Rank { get; protected set; }
	}

	public class Leaderboard
	{
		public delegate void LoadScoreCompletion(Score[] scores, Score localUserScore, string error);

		public virtual eLeaderboardUserScope UserScope { get; set; }
		public virtual eLeaderboardTimeScope TimeScope { get; set; }
		public virtual int MaxResults { get; set; }
		public virtual Score LocalUserScore { get { return null; } }

		public virtual void LoadTopScores(LoadScoreCompletion onCompletion)
		{
			if (onCompletion != null)
				onCompletion(new Score[0], null, GameServices.Unavailable);
		}

		public virtual void LoadMoreScores(eLeaderboardPageDirection pageDirection, LoadScoreCompletion onCompletion)
		{
			LoadTopScores(onCompletion);
		}
	}

	public class GameServices
	{
		internal const string Unavailable = "Game services unavailable: not signed in";

		readonly LocalUser _localUser = new LocalUser();

		public LocalUser LocalUser { get { return _localUser; } }

		public Leaderboard CreateLeaderboardWithGlobalID(string globalID) { return new Leaderboard(); }

		public void ReportScoreWithGlobalID(string globalID, long value, Score.ReportScoreCompletion onCompletion)
		{
			if (onCompletion != null)
				onCompletion(false, Unavailable);
		}

		public void ReportProgressWithGlobalID(string globalID, double progress, Action<bool, string> onCompletion)
		{
			if (onCompletion != null)
				onCompletion(false, Unavailable);
		}

		public void ShowAchievementsUI(Action<string> onCompletion)
		{
			if (onCompletion != null)
				onCompletion(Unavailable);
		}
	}
}
