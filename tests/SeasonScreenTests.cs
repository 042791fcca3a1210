/*
 * Each fact opens a fresh scene under a fixed random seed and drives it with World.Do clicks,
 * scrolls and simulated results. It then reads labels by object name, the menu's fields and
 * PlayerProfile.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The season screen as the host example builds it (example/Scene.cs), driven by host commands.
public class SeasonScreenTests
{
	/// <summary>
	/// Set by Open; xUnit builds a new instance for every fact.
	/// </summary>
	MenuGameModeSeason menu;
	static PlayerProfile PP => PlayerProfile.Instance;

	StringWriter Open(params string[] commands)
	{
		StringWriter log = World.Fresh();
		// Seeded before building so values drawn from UnityEngine.Random repeat from run to run.
		UnityEngine.Random.InitState(7);
		Scene.Build();
		// One frame lets the built objects start before the menu is looked up.
		Host.Frame();
		menu = GameObject.Find("MenuGameModeSeason").GetComponent<MenuGameModeSeason>();
		World.Do(commands);
		return log;
	}

	/// <summary>
	/// T reads one Text by object name; All reads every active one of that name.
	/// </summary>
	static string T(string name) => GameObject.Find(name).GetComponent<Text>().text;
	static string[] All(string name) => Host.Scene().Where(g => g.activeInHierarchy && g.name == name).Select(g => g.GetComponent<Text>().text).ToArray();
	static string Shown() => GameObject.Find("MenuManager").GetComponent<MenuManager>().shownMenu.name;
	bool Next() => menu.buttonNext.interactable;
	/// <summary>
	/// By the facts below, 1 counts as a win worth 3 points, 0 as a draw and 2 as a loss.
	/// </summary>
	static void Play(params int[] results) { foreach (int r in results) World.Do("call MenuGameModeSeason Simulate " + r); }
	/// <summary>
	/// Team index 6, France in the first season, as C4 checks.
	/// </summary>
	const string Sixth = "call scrollViewTeams ScrollTo 6";

	[Fact]
	public void C1_OpenListsTheGameModesSeasonsAndSelectsTheLastPlayed()
	{
		Open();
		Assert.Equal("SEASONS", T("menuHeaderText"));
		Assert.Equal(new[] { "FRANCE 2016", "LEGENDS", "MASTERS LEAGUE" }, All("labelSeasonName"));
		Assert.Equal("FRANCE 2016", menu.selectedSeason.seasonName);

		// This mode filters out the first season; reopening shows its header upper-cased and
		// selects this mode's last played season.
		GameModeDefinition cup = new GameModeDefinition { seasonsMenuTitle = "Cup", filterSeasons = PP.seasonDefinitions.Skip(1).ToList() };
		PP.selectedGameModeDefinition = cup;
		PP.SetLastPlayedSeason(PP.seasonDefinitions[1], cup);
		World.Do("click buttonBack", "click buttonSeasonMenu");
		Assert.Equal("CUP", T("menuHeaderText"));
		Assert.Equal(new[] { "LEGENDS", "MASTERS LEAGUE" }, All("labelSeasonName"));
		Assert.Equal("LEGENDS", menu.selectedSeason.seasonName);
	}

	[Fact]
	public void C2_ASeasonShowsItsUnlockTeamOrStatsPage()
	{
		Open("call scrollViewSeasons ScrollTo 1");
		// Season 1 needs two videos; season 2 has eight teams, one of them video-locked.
		Assert.Equal("WATCH 2 VIDEOS TO UNLOCK THIS SEASON", T("labelWatchVideosLeft"));
		World.Do("call scrollViewSeasons ScrollTo 2");
		Assert.Equal(new[] { "Belgium", "England", "France", "Germany", "Italy", "Netherlands", "Portugal", "Spain" }, All("labelTeamName"));
		Assert.Single(All("labelWatchVideo"));
		World.Do(Sixth, "click buttonNext", "call scrollViewSeasons ScrollTo 0", "call scrollViewSeasons ScrollTo 2");
		// Once started, the season's page shows its stats instead of the team choice.
		Assert.Equal("ACTIVE SEASON", T("labelTeamOrStatsBig"));
		Assert.Equal("Round 1 / 7", T("labelSeasonInfoStat"));
		Assert.Equal("Rank 7 , 0 points", T("labelSeasonInfoTeamLeftStat"));
		Assert.Equal(8, All("labelTeam").Length);
	}

	[Fact]
	public void C3_NextNeedsAnUnlockedSeasonAndTeam()
	{
		Open();
		Assert.True(Next());
		World.Do("call scrollViewSeasons ScrollTo 1");
		// Next stays off for a locked season or for the video-locked team 5.
		Assert.False(Next());
		World.Do("call scrollViewSeasons ScrollTo 2", "call scrollViewTeams ScrollTo 5");
		Assert.False(Next());
	}

	[Fact]
	public void C4_NextStartsTheSeasonThenGoesToTheMatch()
	{
		Open(Sixth, "click buttonNext");
		SeasonDefinition s = menu.selectedSeason;
		// The first Next starts the season with France and records it as last played.
		Assert.True(PP.IsSeasonRunning(s));
		Assert.Equal("France", PP.GetTeamByUniqueId(PP.GetSeasonTeam(s, PP.selectedGameModeDefinition)).nameTeam);
		Assert.Equal("FRANCE 2016", PP.GetLastPlayedSeason(PP.selectedGameModeDefinition));
		Assert.Equal(6, All("labelTeam").Count(t => t.StartsWith("GROUP")));
		Assert.Equal("CONTINUE", T("buttonLabelNext"));
		// The second Next opens game settings against England and marks this menu to return to.
		World.Do("click buttonNext");
		Assert.Equal("menuGameSettings", Shown());
		Assert.Equal("England", PP.selectedTeam2.nameTeam);
		Assert.Equal("MenuGameModeSeason", PP.returnToMenuAfterGame);
	}

	[Fact]
	public void C5_BackShowsTheGameModeSelect()
	{
		Open("click buttonBack");
		Assert.Equal("menuGameModeSelect", Shown());
		Assert.Null(GameObject.Find("MenuGameModeSeason"));
	}

	[Fact]
	public void C6_ResetAsksThenClearsARunningSeasonBackToTeamSelect()
	{
		Open(Sixth, "click buttonNext");
		Play(1);
		World.Do("click panelSeasonResetButton");
		Assert.Equal("RESET SEASON", T("labelHeader"));
		// Left cancels and keeps round 2 of 3; right clears the season from storage and focuses
		// the team list.
		World.Do("click panelButtonLeft");
		Assert.Equal("MenuGameModeSeason", Shown());
		Assert.Equal("Round 2 / 3", T("labelSeasonInfoStat"));
		World.Do("click panelSeasonResetButton", "click panelButtonRight");
		Assert.Null(GameObject.Find("labelHeader"));
		Assert.Equal("TEAM", T("labelTeamOrStatsBig"));
		Assert.False(PP.IsSeasonRunning(menu.selectedSeason));
		Assert.DoesNotContain("Season.FRANCE", PlayerPrefs.GetString("GameEngineStorage"));
		Assert.Equal("scrollViewTeams", GameEngineInput.Instance.selectedGameObject.name);
	}

	[Fact]
	public void C7_VideosUnlockASeason()
	{
		StringWriter log = Open("call scrollViewSeasons ScrollTo 1", "click panelSeasonUnlockByVideoButton", "wait 1");
		Assert.Contains("video 18", log.ToString());
		Assert.Equal("WATCH 1 VIDEO TO UNLOCK THIS SEASON", T("labelWatchVideosLeft"));
		// The second video unlocks the season, showing four teams.
		World.Do("click panelSeasonUnlockByVideoButton", "wait 1");
		Assert.Equal("TEAM", T("labelTeamOrStatsBig"));
		Assert.Equal(4, All("labelTeamName").Length);
	}

	[Fact]
	public void C8_AVideoUnlocksATeam()
	{
		Open("call scrollViewSeasons ScrollTo 2", "call scrollViewTeams ScrollTo 5", "click buttonWatchVideo");
		// The video removes team 5's lock label and enables Next.
		Assert.Empty(All("labelWatchVideo"));
		Assert.True(Next());
	}

	[Fact]
	public void C9_MatchesFillTableAndBracketToTheTrophy()
	{
		Open(Sixth, "click buttonNext");
		Play(1);
		Assert.Equal("Round 2 / 3", T("labelSeasonInfoStat"));
		Assert.EndsWith(", 3 points", T("labelSeasonInfoTeamLeftStat"));
		// Win, draw, win gives 3 games, 2-1-0 and 7 points, and moves on to the knock-out panel.
		Play(0, 1);
		PanelRoundTableEntry row = menu.panelRoundTableContent.GetComponentsInChildren<PanelRoundTableEntry>().First(e => e.labelTeam.text.EndsWith("France"));
		Assert.Equal(new[] { "3", "2", "1", "0", "7" }, new[] { row.labelGames, row.labelWin, row.labelDraw, row.labelLoss, row.labelPoints }.Select(l => l.text));
		Assert.True(row.panelHighlight.gameObject.activeSelf);
		Assert.Equal("Knock Out Phase", T("labelSeasonInfoStat"));
		Assert.Equal(menu.panelKnockOut, menu.selectedSeasonInfoPanel);
		Assert.Contains("FRA", All("labelTeamLeft").Concat(All("labelTeamRight")));
		// Four knock-out wins make France champion, with four nodes showing France winning 3-0.
		Play(1, 1, 1, 1);
		Assert.Equal("CHAMPION", T("labelSeasonCompleteResult"));
		Assert.Equal(menu.spriteTrophyGold, menu.imageSeasonCompleteTrophy.sprite);
		Assert.Equal("FINISHED", T("buttonLabelNext"));
		Assert.False(Next());
		Assert.Equal(4, menu.panelKnockOut.GetComponentsInChildren<PanelKnockoutNode>().Count(n => n.labelTeamLeft.text == "FRA" ? n.labelScore.text == "3-0" : n.labelTeamRight.text == "FRA" && n.labelScore.text == "0-3"));
	}

	[Fact]
	public void C9_BestOfThreeAndKnockedOut()
	{
		Open("call scrollViewSeasons ScrollTo 2", "call scrollViewTeams ScrollTo 2", "click buttonNext");
		// The closing 1, 2, 1 is a best of three, shown below as 2 : 1 with each game's score.
		Play(1, 1, 1, 1, 1, 1, 1, 1, 2, 1);
		Assert.Contains("2 : 1(3-0, 0-3, 3-0)", All("labelScore"));
		Play(2, 0, 2);
		Assert.Equal("FINALIST", T("labelSeasonCompleteResult"));
		Assert.Equal(menu.spriteTrophySilver, menu.imageSeasonCompleteTrophy.sprite);
		World.Do("call scrollViewSeasons ScrollTo 0", Sixth, "click buttonNext");
		// In the first season, a loss after three group wins ends in the round of 16 with no
		// trophy.
		Play(1, 1, 1, 2);
		Assert.Equal("ROUND OF 16", T("labelSeasonCompleteResult"));
		Assert.Null(GameObject.Find("imageSeasonCompleteTrophy"));
		Assert.False(Next());
	}

	[Fact]
	public void C10_SubmitPressesTheShownPagesButton()
	{
		// Clicking a scroll view submits its shown page's button: a video, the team unlock, then
		// reset on page 3.
		Open("call scrollViewSeasons ScrollTo 1", "click scrollViewSeasonInfo", "wait 1");
		Assert.Equal("WATCH 1 VIDEO TO UNLOCK THIS SEASON", T("labelWatchVideosLeft"));
		World.Do("call scrollViewSeasons ScrollTo 2", "call scrollViewTeams ScrollTo 5", "click scrollViewTeams");
		Assert.True(Next());
		World.Do("click buttonNext", "call scrollViewSeasonInfo ScrollTo 3", "click scrollViewSeasonInfo");
		Assert.Equal("RESET SEASON", T("labelHeader"));
	}

	[Fact]
	public void C11_OptionsPlaysTheClick()
	{
		// The click reaches the audio stub's print.
		Assert.Contains("[audio] click", Open("click buttonOptions").ToString());
	}
}
