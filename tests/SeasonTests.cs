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
        UnityEngine.Random.InitState(7);
        PP.selectedGameModeDefinition = PP.gameModeDefinitions[0];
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
        SM.simuRound(s, Me(s), opp, (Game.Team)r, r == 1 ? 3 : 0, r == 2 ? 3 : 0);
        return opp;
    }

    static TeamDefinition[] KO(SeasonDefinition s, int layer, int node, out int wl, out int wr)
    {
        TeamDefinition a, b;
        SM.loadSeasonKO(s, layer, node, out a, out b, out wl, out wr);
        return new[] { a, b };
    }

    static List<TeamDefinition> Layer(SeasonDefinition s, int layer)
    {
        int wl, wr;
        return Enumerable.Range(0, 4).SelectMany(n => KO(s, layer, n, out wl, out wr)).Where(t => t != null).ToList();
    }

    static void Result(SeasonDefinition s, int expected, string qualifier)
    {
        string q;
        Assert.True(SM.isSeasonFinished(s));
        Assert.Equal(expected, SM.GetSeasonResult(s, out q));
        Assert.Equal(qualifier, q);
    }

    [Fact]
    public void RoundRobinPointsRanksAndRankRelative()
    {
        World.Fresh();
        SeasonDefinition s = Start("MASTERS LEAGUE", "France");
        Assert.Equal(1, SM.loadSeasonValue(s, K.SeasonRound));
        Assert.Equal(3, SM.loadSeasonTeamValue(s, Me(s), K.SeasonRankCurrent));
        TeamDefinition opp = Play(s, 1);
        List<TeamDefinition> table = SM.sortSeason(s, Me(s));
        Assert.Equal(2, SM.loadSeasonValue(s, K.SeasonRound));
        Assert.Equal(new[] { 1, 1, 0, 0, 3 }, new[] { Me(s).games, Me(s).won, Me(s).draws, Me(s).lost, Me(s).points });
        Assert.Equal(new[] { 1, 0, 0, 1, 0 }, new[] { opp.games, opp.won, opp.draws, opp.lost, opp.points });
        Assert.Equal(3, SM.loadSeasonTeamValue(s, Me(s), K.SeasonPoints));
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal(new[] { 1, table[i].won * 3 + table[i].draws, i + 1 }, new[] { table[i].games, table[i].points, SM.loadSeasonTeamValue(s, table[i], K.SeasonRankCurrent) });
            if (i > 0) Assert.True(table[i - 1].points >= table[i].points);
        }
        List<string> before = table.Select(t => t.nameTeam).ToList();
        Play(s, 0);
        table = SM.sortSeason(s, Me(s));
        Assert.Equal(4, Me(s).points);
        Assert.All(table, t => Assert.Equal(before.IndexOf(t.nameTeam) - table.IndexOf(t), t.rankRelative));
        Assert.Contains(table, t => t.rankRelative > 0);
    }

    [Fact]
    public void EmGroupsOfFourInNameOrderEachTeamMeetsItsGroup()
    {
        World.Fresh();
        SeasonDefinition s = Start("FRANCE 2016", "France");
        s.teams.Reverse();
        int groupindex = -1;
        List<TeamDefinition> teams = SM.sortSeasonEM(s, Me(s), ref groupindex);
        Assert.Equal(s.teams.Select(t => t.nameTeam).OrderBy(n => n), teams.Select(t => t.nameTeam));
        Assert.Equal(4, groupindex);
        List<string> met = Enumerable.Range(0, 3).Select(i => Play(s, 1).nameTeam).OrderBy(n => n).ToList();
        Assert.Equal(new[] { "Czech Republic", "England", "Germany" }, met);
        teams = SM.sortSeasonEM(s, Me(s), ref groupindex);
        Assert.All(teams, t => Assert.Equal(3, t.games));
        Assert.Equal(new[] { "France", "9" }, new[] { teams[4].nameTeam, teams[4].points.ToString() });
    }

    [Fact]
    public void EmQualifiersAndBestMeetsWorstDraw()
    {
        World.Fresh();
        SeasonDefinition s = Start("FRANCE 2016", "France");
        for (int i = 0; i < 3; i++) Play(s, 1);
        int gi = 0, wl, wr;
        List<TeamDefinition> t = SM.sortSeasonEM(s, null, ref gi);
        List<TeamDefinition>[] g = Enumerable.Range(0, 6).Select(i => t.GetRange(i * 4, 4)).ToArray();
        List<TeamDefinition> lefts = new[] { 0, 6 }.SelectMany(l => Enumerable.Range(0, 4).Select(n => KO(s, l, n, out wl, out wr)[0])).ToList();
        List<TeamDefinition> rights = new[] { 0, 6 }.SelectMany(l => Enumerable.Range(0, 4).Select(n => KO(s, l, n, out wl, out wr)[1])).ToList();
        Assert.Equal(16, lefts.Concat(rights).Distinct().Count());
        Assert.All(Enumerable.Range(1, 5), l => Assert.Empty(Layer(s, l)));
        Assert.All(g, x => { Assert.Contains(x[0], lefts); Assert.Contains(x[1], lefts.Concat(rights)); Assert.DoesNotContain(x[3], lefts.Concat(rights)); });
        List<TeamDefinition> thirds = g.Select(x => x[2]).ToList(), inThirds = thirds.Where(rights.Contains).ToList();
        Assert.Equal(4, inThirds.Count);
        Assert.True(inThirds.Min(x => x.points) >= thirds.Except(inThirds).Max(x => x.points));
        Assert.Equal(g.Max(x => x[0].points), KO(s, 0, 0, out wl, out wr)[0].points);
        Assert.Equal(inThirds.Min(x => x.points), KO(s, 0, 0, out wl, out wr)[1].points);
        bool home = false;
        TeamDefinition opp = SM.getOpponent(s, Me(s), ref home);
        Assert.True(home && SM.isKOPhase(s, Me(s)) && !SM.isSeasonFinished(s));
        Assert.Contains(opp, rights);
        Play(s, 2);
        Assert.Null(SM.getOpponent(s, Me(s), ref home));
        Result(s, 9, "ROUND OF 16");
    }

    [Fact]
    public void KnockoutStagesAndResults()
    {
        World.Fresh();
        SeasonDefinition league = PP.seasonDefinitions.Find(x => x.seasonName == "MASTERS LEAGUE");
        SeasonDefinition s = Start(null, "France", new SeasonDefinition { seasonName = "EIGHT", teams = league.teams, rounds = 1, KoTeams = 8 });
        Play(s, 1);
        List<TeamDefinition> t = SM.sortSeason(s, null);
        int wl, wr;
        Assert.Equal(new[] { t[0], t[7], t[1], t[6], t[2], t[5], t[3], t[4] }, new[] { 1, 5 }.SelectMany(l => new[] { 0, 1 }).Select((n, i) => KO(s, i % 2 == 0 ? 1 : 5, i / 2, out wl, out wr)).SelectMany(x => x));
        Assert.Empty(Layer(s, 0).Concat(Layer(s, 6)));
        Play(s, 1);
        foreach (int l in new[] { 1, 5 })
            foreach (int n in new[] { 0, 1 })
            {
                TeamDefinition[] x = KO(s, l, n, out wl, out wr);
                Assert.Equal(x[wl > wr ? 0 : 1], KO(s, l == 1 ? 2 : 4, 0, out wl, out wr)[n]);
            }
        Assert.Contains(Me(s), Layer(s, 2).Concat(Layer(s, 4)));
        Play(s, 2);
        Result(s, 3, "SEMI-FINAL");

        s = Start(null, "England", new SeasonDefinition { seasonName = "FINAL", teams = league.teams.GetRange(0, 4), rounds = 1, KoTeams = 2 });
        Play(s, 1);
        Assert.Equal(2, Layer(s, 3).Count);
        Assert.Contains(Me(s), Layer(s, 3));
        Play(s, 2);
        Result(s, 2, "FINALIST");

        s = Start("FRANCE 2016", "Wales");
        for (int i = 0; i < 3; i++) Play(s, 2);
        Assert.False(SM.isKOPhase(s, Me(s)));
        Result(s, 0, "NOT QUALIFIED");
    }
}
