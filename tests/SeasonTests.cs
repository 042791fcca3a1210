/*
 * Tests season play through the SeasonManager and PlayerProfile singletons. Each test clears the
 * world, starts a season with a chosen team, plays the player's matches through the helpers, and
 * asserts on league tables, knockout brackets, stored values and final results. Start must run
 * before Me or Play, because it stores the running flag, the last played season and the season
 * team that Me reads back. KO writes series wins into the shared static wl and wr fields. Reload
 * replaces the singleton instances, so any definitions fetched before it must be looked up again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using K = SeasonManager.StorageKey;

public class SeasonTests
{
	static PlayerProfile PP { get { return PlayerProfile.Instance; } }
	static SeasonManager SM { get { return SeasonManager.Instance; } }
	static TeamDefinition Me(SeasonDefinition s) { return PP.GetTeamByUniqueId(PP.GetSeasonTeam(s, PP.selectedGameModeDefinition)); }

	// Starts the season with the team as MenuGameModeSeason.OnNextClicked does.
	static SeasonDefinition Start(string season, string team, SeasonDefinition s = null)
	{
		// Seeding Unity's random makes the other teams' simulated results repeat, so tables and
		// the snapshot comparison after a reset match exactly.
		UnityEngine.Random.InitState(7);
		PP.selectedGameModeDefinition = PP.gameModeDefinitions[0];
		// A passed definition wins over the name, so the custom seasons call Start(null, team,
		// definition).
		s = s ?? PP.seasonDefinitions.Find(x => x.seasonName == season);
		PP.SetSeasonRunning(s, true);
		PP.SetLastPlayedSeason(s, PP.selectedGameModeDefinition);
		PP.SetSeasonTeam(s, PP.selectedGameModeDefinition, s.teams.Find(t => t.nameTeam == team));
		return s;
	}

	// The player's next match as MenuGameModeSeason.Simulate plays it (1: 3-0 win, 2: 0-3 loss, 0: 0-0); returns the opponent.
	static TeamDefinition Play(SeasonDefinition s, int r)
	{
		bool home = true;
		TeamDefinition opp = SM.getOpponent(s, Me(s), ref home);
		// The cast picks the winner and the goals agree with it: r = 1 gives 3-0 for the player, 2
		// gives 0-3 and 0 gives a 0-0 draw.
		SM.simuRound(s, Me(s), opp, (Game.Team)r, r == 1 ? 3 : 0, r == 2 ? 3 : 0);
		return opp;
	}

	/// <summary>
	/// These hold the series wins of the last KO call only; Layer and Snap call KO many times, so
	/// read them straight after the call you care about.
	/// </summary>
	static int wl, wr;
	static TeamDefinition[] KO(SeasonDefinition s, int layer, int node)
	{
		TeamDefinition a, b;
		SM.loadSeasonKO(s, layer, node, out a, out b, out wl, out wr);
		return new[] { a, b };
	}

	static List<TeamDefinition> Layer(SeasonDefinition s, params int[] layers)
	{
		// Each layer has nodes 0 to 3 with a left and a right team, so one layer yields at most
		// eight teams after empty slots are dropped.
		return layers.SelectMany(l => Enumerable.Range(0, 4).SelectMany(n => KO(s, l, n))).Where(t => t != null).ToList();
	}

	static void Result(SeasonDefinition s, int expected, string qualifier)
	{
		string q;
		Assert.True(SM.isSeasonFinished(s));
		Assert.Equal(expected, SM.GetSeasonResult(s, out q));
		Assert.Equal(qualifier, q);
	}

	// Every value the season screen reads, and whether the season is running and with which team.
	static string Snap(SeasonDefinition s)
	{
		// The 28 bracket slots are 7 layers of 4 nodes, so i = 13 reads layer 3, node 1. Values
		// are joined with no separators, so equal strings mean equal visible state.
		return string.Join(" ", SM.sortSeason(s, null).Select(t => t.nameShort + t.games + t.won + t.draws + t.lost + t.points + t.rankRelative + SM.loadSeasonTeamValue(s, t, K.SeasonRankCurrent))
			.Concat(Enumerable.Range(0, 28).Select(i => string.Join("", KO(s, i / 4, i % 4).Select(t => t?.nameShort)) + wl + wr + SM.loadSeasonKOscores(s, i / 4, i % 4))))
			+ SM.loadSeasonValue(s, K.SeasonRound) + PP.IsSeasonRunning(s) + Me(s)?.nameShort + PP.GetLastPlayedSeason(PP.selectedGameModeDefinition) + SM.isSeasonFinished(s);
	}

	// A new run of the app on the saved storage.
	static SeasonDefinition Reload(SeasonDefinition s)
	{
		// Storage must be saved before the instances are dropped, so the new instances are built
		// from the latest values.
		GameEngineStorage.Instance.Save();
		// Nulling the private static instance fields makes the next Instance access create fresh
		// objects.
		foreach (System.Type t in new[] { typeof(GameEngineSingleton<GameEngineStorage>), typeof(GameEngineSingleton<PlayerProfile>) })
			t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PP.selectedGameModeDefinition = PP.gameModeDefinitions[0];
		// Definitions from the old profile are stale, so the season is found again by name; the
		// tests also fetch teams again afterwards.
		return PP.seasonDefinitions.Find(x => x.seasonName == s.seasonName);
	}

	[Fact]
	public void RoundRobinPointsRanksAndRankRelative()
	{
		World.Fresh();
		SeasonDefinition s = Start("MASTERS LEAGUE", "France");
		TeamDefinition me = Me(s);
		Assert.Equal(3, SM.loadSeasonTeamValue(s, me, K.SeasonRankCurrent));
		TeamDefinition opp = Play(s, 1);
		List<TeamDefinition> table = SM.sortSeason(s, me);
		// After one played round the counter reads 2, so it holds the round to be played next.
		Assert.Equal(2, SM.loadSeasonValue(s, K.SeasonRound));
		Assert.Equal(new[] { 1, 1, 0, 0, 3, 3 }, new[] { me.games, me.won, me.draws, me.lost, me.points, SM.loadSeasonTeamValue(s, me, K.SeasonPoints) });
		Assert.Equal(new[] { 1, 0, 0, 1, 0 }, new[] { opp.games, opp.won, opp.draws, opp.lost, opp.points });
		for (int i = 0; i < 8; i++)
		{
			// Ranks are the 1-based positions in the sorted table, and points are 3 per win plus 1
			// per draw.
			Assert.Equal(new[] { 1, table[i].won * 3 + table[i].draws, i + 1 }, new[] { table[i].games, table[i].points, SM.loadSeasonTeamValue(s, table[i], K.SeasonRankCurrent) });
			Assert.True(i == 0 || table[i - 1].points >= table[i].points);
		}
		List<string> before = table.Select(t => t.nameTeam).ToList();
		Play(s, 0);
		table = SM.sortSeason(s, me);
		Assert.Equal(4, me.points);
		// rankRelative is the number of places gained: moving from index 4 to index 2 gives +2.
		Assert.All(table, t => Assert.Equal(before.IndexOf(t.nameTeam) - table.IndexOf(t), t.rankRelative));
		Assert.Contains(table, t => t.rankRelative > 0);
	}

	[Fact]
	public void EmGroupsInNameOrderQualifiersAndBestMeetsWorst()
	{
		World.Fresh();
		SeasonDefinition s = Start("FRANCE 2016", "France");
		// The list is reversed so the test shows that group order comes from names and not from
		// list order.
		s.teams.Reverse();
		int gi = -1;
		Assert.Equal(s.teams.Select(t => t.nameTeam).OrderBy(n => n), SM.sortSeasonEM(s, Me(s), ref gi).Select(t => t.nameTeam));
		Assert.Equal(4, gi);
		Assert.Equal(new[] { "Czech Republic", "England", "Germany" }, Enumerable.Range(0, 3).Select(i => Play(s, 1).nameTeam).OrderBy(n => n));
		List<TeamDefinition> t = SM.sortSeasonEM(s, null, ref gi);
		Assert.All(t, x => Assert.Equal(3, x.games));
		// The sorted list is read as six groups of four in order, so x[0] is a group winner and
		// x[2] a third.
		List<TeamDefinition>[] g = Enumerable.Range(0, 6).Select(i => t.GetRange(i * 4, 4)).ToArray();
		// Layer returns pairs, so even positions in layers 0 and 6 are the left slots of the
		// round-of-16 ties.
		List<TeamDefinition> lefts = Layer(s, 0, 6).Where((x, i) => i % 2 == 0).ToList(), rights = Layer(s, 0, 6).Except(lefts).ToList();
		Assert.Equal(16, lefts.Union(rights).Count());
		Assert.Empty(Layer(s, 1, 2, 3, 4, 5));
		Assert.All(g, x => { Assert.Contains(x[0], lefts); Assert.Contains(x[1], lefts.Union(rights)); Assert.DoesNotContain(x[3], rights); });
		List<TeamDefinition> thirds = g.Select(x => x[2]).ToList(), inThirds = thirds.Intersect(rights).ToList();
		Assert.Equal(4, inThirds.Count);
		Assert.True(inThirds.Min(x => x.points) >= thirds.Except(inThirds).Max(x => x.points));
		// Node 0 pairs the group winner with the most points against the weakest qualifying third.
		Assert.Equal(new[] { g.Max(x => x[0].points), inThirds.Min(x => x.points) }, KO(s, 0, 0).Select(x => x.points));
		bool home = false;
		Assert.Contains(SM.getOpponent(s, Me(s), ref home), rights);
		Assert.True(home && SM.isKOPhase(s, Me(s)) && !SM.isSeasonFinished(s));
		Play(s, 2);
		Assert.Null(SM.getOpponent(s, Me(s), ref home));
		// Losing the first knockout match ends the season at placement 9.
		Result(s, 9, "ROUND OF 16");
	}

	[Fact]
	public void KnockoutStagesAndResults()
	{
		World.Fresh();
		List<TeamDefinition> teams = PP.seasonDefinitions.Find(x => x.seasonName == "MASTERS LEAGUE").teams;
		SeasonDefinition s = Start(null, "France", new SeasonDefinition { seasonName = "EIGHT", teams = teams, rounds = 1, KoTeams = 8 });
		Play(s, 1);
		List<TeamDefinition> t = SM.sortSeason(s, null);
		// The seeding puts 1st against 8th and 3rd against 6th in layer 1, and 2nd against 7th and
		// 4th against 5th in layer 5.
		Assert.Equal(new[] { t[0], t[7], t[2], t[5], t[1], t[6], t[3], t[4] }, Layer(s, 1, 5));
		Assert.Empty(Layer(s, 0, 6));
		Play(s, 1);
		foreach (int i in new[] { 0, 1, 2, 3 })
			Assert.Equal(KO(s, i < 2 ? 1 : 5, i % 2)[wl > wr ? 0 : 1], KO(s, i < 2 ? 2 : 4, 0)[i % 2]);
		Assert.Contains(Me(s), Layer(s, 2, 4));
		Play(s, 2);
		Result(s, 3, "SEMI-FINAL");

		// With KoTeams = 2 only the final is played, and it sits in layer 3.
		s = Start(null, "England", new SeasonDefinition { seasonName = "FINAL", teams = teams.GetRange(0, 4), rounds = 1, KoTeams = 2 });
		Play(s, 1);
		Assert.Contains(Me(s), Layer(s, 3));
		Play(s, 2);
		Result(s, 2, "FINALIST");

		s = Start("FRANCE 2016", "Wales");
		for (int i = 0; i < 3; i++) Play(s, 2);
		Assert.False(SM.isKOPhase(s, Me(s)));
		Result(s, 0, "NOT QUALIFIED");
	}

	[Fact]
	public void BestOfThreeSeasonToTheTitleSurvivesReloadAndReset()
	{
		World.Fresh();
		SeasonDefinition s = Start("MASTERS LEAGUE", "France");
		string start = Snap(s);
		for (int i = 0; i < 7; i++) Play(s, 1);
		bool home = false;
		TeamDefinition opp = SM.getOpponent(s, Me(s), ref home);
		Assert.Equal(new[] { Me(s), opp }, KO(s, 2, 0));
		// A draw, a win and a loss leave the tie at 1-1 wins against the same opponent, with every
		// leg's score kept in order.
		foreach (int r in new[] { 0, 1, 2 }) Play(s, r);
		Assert.Equal(new[] { Me(s), opp }, KO(s, 2, 0));
		Assert.Equal(new[] { 1, 1 }, new[] { wl, wr });
		Assert.Equal("0-0, 3-0, 0-3", SM.loadSeasonKOscores(s, 2, 0));
		Assert.Same(opp, SM.getOpponent(s, Me(s), ref home));
		Play(s, 1);
		string snap = Snap(s);
		s = Reload(s);
		Assert.Equal(snap, Snap(s));
		// Winning the deciding leg puts the player in the left slot of the final.
		Assert.Equal(Me(s), KO(s, 3, 0)[0]);
		Play(s, 1);
		Play(s, 1);
		Result(s, 1, "CHAMPION");
		PP.ResetSeason(s);
		Assert.False(PP.IsSeasonRunning(s) || SM.isSeasonFinished(s));
		Assert.Equal(0, PP.GetSeasonTeam(s, PP.selectedGameModeDefinition));
		// After the reset, starting again reproduces the first snapshot.
		Assert.Equal(start, Snap(Start("MASTERS LEAGUE", "France")));
	}

	[Fact]
	public void VideoLocksCountDownAndUnlockAndALeagueEndsOnItsRank()
	{
		World.Fresh();
		SeasonDefinition s = Start("LEGENDS", "Germany");
		TeamDefinition ned = PP.GetTeamByUniqueId(25);
		// Two season videos are required; team 25 needs a video under the first flag pair but not
		// under the second.
		Assert.True(s.IsLocked() && s.GetVideosToWatchLeft() == 2 && ned.RequiresVideoWatchToUnlock(true, false) && !ned.RequiresVideoWatchToUnlock(false, true));
		s.IncWatchedVideos();
		Assert.True(s.RequiresVideoWatchToUnlock() && s.GetVideosToWatchLeft() == 1);
		s.IncWatchedVideos();
		ned.IncWatchedVideos();
		s = Reload(s);
		ned = PP.GetTeamByUniqueId(25);
		// The watched-video counts survive the reload and unlock both the season and the team.
		Assert.False(s.IsLocked() || s.RequiresVideoWatchToUnlock() || ned.RequiresVideoWatchToUnlock(true, false) || Me(s).RequiresVideoWatchToUnlock(true, true));
		Assert.True(ned.RequiresVideoWatchToUnlock(false, true));
		for (int i = 0; i < 6; i++)
		{
			Assert.False(SM.isSeasonFinished(s));
			Play(s, 1);
		}
		Result(s, 1, "CHAMPION");
	}
}
