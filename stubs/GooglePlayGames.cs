// Stand-in for the Google Play Games plugin (Google's sign-in and leaderboard service, not rebuilt): the
// host's account signs in; each leaderboard keeps each player's best score, in memory (the Social
// collection, the player's friends, holds only the player: the stand-in knows no friends); UIs print.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart { TopScores }
	public enum LeaderboardCollection { Public, Social }
	public enum LeaderboardTimeSpan { AllTime }

	public class LeaderboardScoreData
	{
		public IScore[] Scores;
	}
}

namespace GooglePlayGames
{
	using BasicApi;

	public class PlayGamesPlatform : ISocialPlatform
	{
		// The account on the device, set by the host; with none (null) sign-in fails.
		public static string playerId, playerName;
		static PlayGamesPlatform instance;
		static PlayGamesPlatform() { Reset(); }
		internal static void Reset() { instance = null; playerId = "player1"; playerName = "Player One"; }

		public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
		public static void Activate() { Social.Active = Instance; }

		readonly Player user = new Player();
		// Each leaderboard: each player's best score, by player id.
		readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
		readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		public ILocalUser localUser => user;

		class Player : ILocalUser, IScore
		{
			public string id { get; set; }
			public string userName { get; set; }
			public bool authenticated { get; set; }
			public string userID => id;
			public long value { get; set; }
			public int rank { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = playerId != null;
				id = playerId;
				userName = playerName;
				callback(authenticated);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
			{
				if (!boards.ContainsKey(board)) boards[board] = new Dictionary<string, long>();
				if (!boards[board].TryGetValue(user.id, out long best) || score > best) boards[board][user.id] = score;
			}
			callback?.Invoke(user.authenticated);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) achievements[achievementID] = progress;
			callback?.Invoke(user.authenticated);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			achievements.TryGetValue(achievementID, out double done);
			ReportProgress(achievementID, done + steps, callback);
		}

		public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			// Higher scores always rank first here; a Play Games leaderboard can also be set so
			// that lower scores rank first.
			IEnumerable<Player> scores = boards.GetValueOrDefault(board, new Dictionary<string, long>()).OrderByDescending(s => s.Value).Select((s, i) => new Player { id = s.Key, value = s.Value, rank = i + 1 });
			callback(new LeaderboardScoreData { Scores = scores.Where(s => collection == LeaderboardCollection.Public || s.id == user.id).Take(rowCount).ToArray() });
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			// Only the signed-in player's own id returns a profile; other ids are dropped, where
			// the real platform loads a profile for each.
			callback(userIDs.Where(id => id == user.id).Select(id => (IUserProfile)user).ToArray());
		}

		public void ShowLeaderboardUI()
		{
			Host.Print("[play games] leaderboards:" + string.Concat(boards.Select(b => " " + b.Key + ": " + string.Join(", ", b.Value.OrderByDescending(s => s.Value).Select(s => s.Key + " " + s.Value)) + ";")));
		}

		public void ShowAchievementsUI()
		{
			Host.Print("[play games] achievements:" + string.Concat(achievements.Select(a => " " + a.Key + " " + a.Value + ";")));
		}
	}
}
