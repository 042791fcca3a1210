using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using SimpleJSONMoehre;

#if UNITY_IPHONE
using Prime31;
#endif

using GooglePlayGames; 

#if UNITY_ANDROID || UNITY_AMAZON
using GooglePlayGames.BasicApi;
#endif
#if UNITY_AMAZON
using Stage = AmazonTVInput.ControllerStage;
using Button = AmazonTVInput.ControllerButton;
using Input = AmazonTVInput.Input;
using AmazonTVInput;
#endif

[Prefab]

public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter> {
	public GameCircleManager amazonGameCircleManagerPrefab;
	private GameCircleManager amazonGameCircleManager;
	
	public class GameEngineLeaderboardScore {
		public int rank;
		public string userName;
		public string userID;
		public int score;
		
		public GameEngineLeaderboardScore(int initRank, string initUserID, int initScore) {
			rank = initRank;
			userID = initUserID;
			userName = "???";
			score = initScore;
		}
		
		public GameEngineLeaderboardScore(int initRank, string initUserID, string initUserName, int initScore) {
			rank = initRank;
			userID = initUserID;
			userName = initUserName;
			score = initScore;
		}
	}

	private List<GameEngineLeaderboardScore> leaderboardScores = null;
	private string _leaderboardID;
	private int _amountTopScores;
	private int _amountFriends;
	private int _amountPlayerCentered;
	
	public static event System.Action OnSubmitScoreFinished;
	public static event System.Action OnLeaderboardScoresChanged;

	void Start() {
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate((bool success) => {});
		if (amazonGameCircleManagerPrefab != null) {
			amazonGameCircleManager = (GameCircleManager) Instantiate(amazonGameCircleManagerPrefab);
			amazonGameCircleManager.serviceNotReadyEvent += AmazonGameCircleServiceNotReadyHandler;
			amazonGameCircleManager.serviceReadyEvent += AmazonGameCircleServiceReadyHandler;
			amazonGameCircleManager.requestScoreForPlayerCompletedEvent += OnAmazonRequestScoreForPlayerCompleted;
			amazonGameCircleManager.submitScoreSucceededEvent += AmazonGameCircleSubmitScoreSucceeded;
			amazonGameCircleManager.submitScoreFailedEvent += AmazonGameCircleSubmitScoreFailed;
		}
	}
	
	public void ShowLeaderboard(string leaderboardID) {
		#if UNITY_IPHONE
		GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime, leaderboardID);
		#endif
	}

	public void ShowLeaderboards() {
		#if UNITY_IPHONE
		GameCenterBinding.showLeaderboardsWithTimeScopes();
		#elif UNITY_ANDROID
		((PlayGamesPlatform) Social.Active).ShowLeaderboardUI();
		#endif
	}

	public void ShowAchievements() {
		Social.ShowAchievementsUI();
	}
	
	public void SubmitScore(int score, string leaderboardID) {
		#if UNITY_IPHONE
		GameCenterBinding.reportScore(score, leaderboardID, (bool success) => {});
		#endif
		#if UNITY_ANDROID
		if (Social.localUser.authenticated) {
			Social.ReportScore(score, leaderboardID, (bool success) => {});
		}
		if (amazonGameCircleManager != null) {
			amazonGameCircleManager.SubmitScore(leaderboardID, score);
		}
		#endif
	}
	
	public void SubmitScore(int score, int leaderboardIndex) {
		string leaderboardID;
		
		if (leaderboardIndex == 0) {
			leaderboardID = GameEngine.buildConfiguration.iphone_gameCenterLeaderboardID;
		} else {
			leaderboardID = GameEngine.buildConfiguration.iphone_gameCenterLeaderboardIDs[leaderboardIndex - 1];
		}
		
		SubmitScore(score, leaderboardID);
	}

	public void SetGameProgress(float progress) {
		#if UNITY_ANDROID
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(GameEngine.buildConfiguration.android_googlePlayProgressAchievementID, (int) progress, null);
		#endif
	}
	
	public void UnlockAchievement(string achievementID) {
		#if UNITY_IPHONE
		GameCenterBinding.submitAchievement(10.0f, achievementID, true);
		#endif
		#if UNITY_ANDROID
		Social.ReportProgress(achievementID, 100.0f, null);
		if (amazonGameCircleManager != null) {
			amazonGameCircleManager.UnlockAchievement(achievementID);
		}
		#endif
	}
	
	public void UnlockAchievement(int achievementId) {
	
		UnlockAchievement(GameEngine.buildConfiguration.iphone_gameCenterAchievementIDs[achievementId]);
	}
	
	public void LoadLeaderboardScores(string leaderboardID, int amountTopScores, int amountFriends, int amountPlayerCentered) {
		_leaderboardID = leaderboardID;
		_amountTopScores = amountTopScores;
		_amountFriends = amountFriends;
		_amountPlayerCentered = amountPlayerCentered;
		
	#if UNITY_IPHONE
		GameCenterBinding.fetchLocalPlayerScoresAndRanksForLeaderboard(GameCenterLeaderboardTimeScope.AllTime, amountTopScores, leaderboardID);
	#elif UNITY_ANDROID
		PlayGamesPlatform.Instance.LoadScores(leaderboardID, LeaderboardStart.TopScores, (amountFriends > 0 )? amountFriends : amountTopScores, (amountFriends > 0 )? LeaderboardCollection.Social : LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData result) => {
			OnLeaderboardScoresLoaded(result);
		});
		if(amazonGameCircleManager!= null) {
			amazonGameCircleManager.RequestScoreForPlayer(leaderboardID);
		}
	#endif
	}
	
	void OnLeaderboardScoresLoaded(LeaderboardScoreData scoreData) {
		int i;

		if (leaderboardScores != null) {
			leaderboardScores.Clear();
		} else {
			leaderboardScores = new List<GameEngineLeaderboardScore>();
		}

		if (_amountTopScores > 0 || _amountFriends > 0) {
			for (i = 0; i < scoreData.Scores.Length; i++) {
				IScore score = scoreData.Scores[i];

				if (score != null) {
					GameEngineLeaderboardScore playerScore;
									
					playerScore = leaderboardScores.Find(x => x.userID == score.userID);

					if (playerScore != null) {
						leaderboardScores.Remove(playerScore);
					}

					playerScore = new GameEngineLeaderboardScore(score.rank, score.userID, (int)score.value);

					leaderboardScores.Add(playerScore);
				}
			}
		}

		if (_amountFriends > 0 && _amountTopScores == 0) {
			for (i = 0; i < leaderboardScores.Count; i++) {
				if (leaderboardScores[i].rank != i + 1) {
					leaderboardScores[i].rank = i + 1;
				}
			}
		}

		if (leaderboardScores.Count == 0) {
			OnUsersLoaded(null);
		} else {
			string[] userIDs = new string[leaderboardScores.Count];
			
			for (i = 0; i < leaderboardScores.Count; i++) {
				userIDs[i] = leaderboardScores[i].userID;
			}
			
			Social.LoadUsers(userIDs, OnUsersLoaded);
		}
	}
	
	void OnUsersLoaded(IUserProfile[] users) {
		int i;
		
		if (users != null) {
			for (i = 0; i < users.Length; i++) {
				IUserProfile user = users[i];
				
				if (user != null) {
					GameEngineLeaderboardScore leaderboardScore;
					
					leaderboardScore = leaderboardScores.Find(x => x.userID == user.id);
					
					if (leaderboardScore != null) {
						leaderboardScore.userName = user.userName;

						if (user.id == Social.localUser.id) {
							GameEngine.localUserNickName = user.userName;
						}
					}
				}
			}
		}
		
		if (OnLeaderboardScoresChanged != null) {
			OnLeaderboardScoresChanged();
		}
	}

	void OnAmazonRequestScoreForPlayerCompleted(AGSRequestScoreForPlayerResponse score) {
		if (leaderboardScores != null) {
			GameEngineLeaderboardScore amazonScore;
			
			amazonScore = leaderboardScores.Find(x => x.userID == score.playerId);
					
			if (amazonScore != null) {
				leaderboardScores.Remove(amazonScore);
			}

			amazonScore = new GameEngineLeaderboardScore(score.rank, score.playerId, score.playerAlias, (int)score.score);
			leaderboardScores.Add(amazonScore);

			GameEngine.localUserNickName = score.playerAlias;
			
			if (OnLeaderboardScoresChanged != null) {
				OnLeaderboardScoresChanged();
			}
		}
	}

	public List<GameEngineLeaderboardScore> GetLeaderboardScores() {
		return leaderboardScores;
	}
	
	public string GetLocalPlayerName() {
		if (Social.localUser.authenticated) {
			return Social.localUser.userName;
		} else {
			return null;
		}
	}

	void AmazonGameCircleServiceNotReadyHandler(string error)
	{
		Debug.Log("GameEngineGameCenter: Amazon Game Circle Service is not ready (" + error + ")");
	}
	
	void AmazonGameCircleServiceReadyHandler()
	{
		Debug.Log("+++GameEngineGameCenter: Amazon Game Circle Service is ready");
	}
	
	private void AmazonGameCircleSubmitScoreSucceeded(string leaderboardId)
	{
	}
	
	private void AmazonGameCircleSubmitScoreFailed(string leaderboardId, string error)
	{
	}
}
