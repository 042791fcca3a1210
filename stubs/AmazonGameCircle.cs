// Stand-in for Amazon GameCircle's plugin (Amazon's game service, not rebuilt): the manager the game makes
// from its prefab; an in-memory board keeps each player's best score per leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AGSRequestScoreForPlayerResponse
{
	public string playerId, playerAlias;
	public int rank;
	public long score;
}

public class GameCircleManager : MonoBehaviour
{
	// The account on the device; with none (empty) the service is not ready.
	public string playerId = "amzn.player1", playerAlias = "Amazon Player";
	internal static Dictionary<(string board, string player), long> best = new Dictionary<(string, string), long>();
	bool ready;

	public event Action serviceReadyEvent;
	public event Action<string> serviceNotReadyEvent, submitScoreSucceededEvent;
	public event Action<string, string> submitScoreFailedEvent;
	public event Action<AGSRequestScoreForPlayerResponse> requestScoreForPlayerCompletedEvent;

	void Start()
	{
		ready = !string.IsNullOrEmpty(playerId);
		if (ready) serviceReadyEvent?.Invoke();
		else serviceNotReadyEvent?.Invoke("no Amazon account");
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		if (!ready)
		{
			submitScoreFailedEvent?.Invoke(leaderboardId, "service not ready");
			return;
		}
		best[(leaderboardId, playerId)] = Math.Max(score, best.GetValueOrDefault((leaderboardId, playerId)));
		submitScoreSucceededEvent?.Invoke(leaderboardId);
	}

	public void UnlockAchievement(string achievementId)
	{
		if (ready) Host.Print("[gamecircle] achievement unlocked: " + achievementId);
	}

	public void RequestScoreForPlayer(string leaderboardId)
	{
		if (!ready || !best.TryGetValue((leaderboardId, playerId), out long score)) return;
		int rank = 1 + best.Count(e => e.Key.board == leaderboardId && e.Value > score);
		requestScoreForPlayerCompletedEvent?.Invoke(new AGSRequestScoreForPlayerResponse { playerId = playerId, playerAlias = playerAlias, rank = rank, score = score });
	}
}
