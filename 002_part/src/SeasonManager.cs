using System;
using System.Collections.Generic;
using System.Linq;

// The season rules (shared/SEASONS.md): round robin, table, knockout and result. Every value is kept in GameEngineStorage
// under the season's name (teams by uniqueId, knockout slots by layer and node).
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
    public enum StorageKey { SeasonRound, SeasonRankCurrent, SeasonRankLast, SeasonPoints, SeasonWon, SeasonDraws, SeasonLost, SeasonGoals, SeasonGoalsAgainst, KOLayer, KOLeft, KORight, KOWinsLeft, KOWinsRight, KOScores }

    static string Key(SeasonDefinition s, object sub, StorageKey k) { return PlayerProfile.Key(s, sub + "." + k); }
    static string KO(SeasonDefinition s, int[] x, StorageKey k) { return Key(s, "KO" + x[0] + x[1], k); }
    int V(SeasonDefinition s, TeamDefinition t, StorageKey k) { return PlayerProfile.Storage.getInt(Key(s, t.uniqueId, k), 0); }
    void Add(SeasonDefinition s, TeamDefinition t, StorageKey k, int n) { PlayerProfile.Storage.addInt(Key(s, t.uniqueId, k), n); }
    TeamDefinition Team(SeasonDefinition s, int id) { return s.teams.Find(t => t.uniqueId == id); }

    public bool hasSeasonGotRoundRobin(SeasonDefinition s) { return s.rounds > 0; }
    public bool hasSeasonGotKOphase(SeasonDefinition s) { return s.KoTeams > 0; }

    public int loadSeasonValue(SeasonDefinition s, StorageKey k) { return PlayerProfile.Storage.getInt(Key(s, "", k), k == StorageKey.SeasonRound ? 1 : 0); }

    // Before the first round the rank is the place in the group's name order.
    public int loadSeasonTeamValue(SeasonDefinition s, TeamDefinition t, StorageKey k)
    {
        int v = V(s, t, k);
        return v == 0 && k == StorageKey.SeasonRankCurrent ? Groups(s).First(g => g.Contains(t)).IndexOf(t) + 1 : v;
    }

    // League: one group of all teams; EM: groups of four; both in name order.
    List<List<TeamDefinition>> Groups(SeasonDefinition s)
    {
        List<TeamDefinition> l = new List<TeamDefinition>(s.teams);
        l.Sort((x, y) => string.Compare(x.nameTeam, y.nameTeam));
        int n = s.isEM ? 4 : Math.Max(1, l.Count);
        return Enumerable.Range(0, (l.Count + n - 1) / n).Select(i => l.Skip(i * n).Take(n).ToList()).ToList();
    }

    // Points, then goal difference, then goals; ties keep the given order.
    List<TeamDefinition> Table(SeasonDefinition s, IEnumerable<TeamDefinition> g)
    {
        return g.OrderByDescending(t => V(s, t, StorageKey.SeasonPoints)).ThenByDescending(t => V(s, t, StorageKey.SeasonGoals) - V(s, t, StorageKey.SeasonGoalsAgainst))
            .ThenByDescending(t => V(s, t, StorageKey.SeasonGoals)).ToList();
    }

    public List<TeamDefinition> sortSeason(SeasonDefinition s, TeamDefinition team)
    {
        int groupindex = 0;
        return sortSeasonEM(s, team, ref groupindex);
    }

    public List<TeamDefinition> sortSeasonEM(SeasonDefinition s, TeamDefinition team, ref int groupindex)
    {
        List<TeamDefinition> r = new List<TeamDefinition>();
        foreach (List<TeamDefinition> g in Groups(s))
        {
            if (g.Contains(team)) groupindex = r.Count;
            foreach (TeamDefinition t in Table(s, g))
            {
                t.won = V(s, t, StorageKey.SeasonWon);
                t.draws = V(s, t, StorageKey.SeasonDraws);
                t.lost = V(s, t, StorageKey.SeasonLost);
                t.games = t.won + t.draws + t.lost;
                t.points = V(s, t, StorageKey.SeasonPoints);
                int last = V(s, t, StorageKey.SeasonRankLast);
                t.rankRelative = last == 0 ? 0 : last - V(s, t, StorageKey.SeasonRankCurrent);
                r.Add(t);
            }
        }
        return r;
    }

    // The round's matches (left plays at home): circle method per group, home and away alternating; after n-1 rounds the return legs.
    List<TeamDefinition[]> Round(SeasonDefinition s, int round)
    {
        List<TeamDefinition[]> r = new List<TeamDefinition[]>();
        foreach (List<TeamDefinition> g in Groups(s))
        {
            if (g.Count % 2 == 1) g.Add(null);
            int n = g.Count - 1, k = (round - 1) % n;
            for (int i = 0; i < g.Count / 2; i++)
            {
                TeamDefinition a = i == 0 ? g[n] : g[(k + i) % n], b = g[(k + n - i) % n];
                if (a != null && b != null) r.Add((k + i + (round - 1) / n) % 2 == 0 ? new[] { a, b } : new[] { b, a });
            }
        }
        return r;
    }

    // Knockout slots: layers 0-2 the left half, 3 the final, 4-6 the right half mirrored. The stage is the left layer now played.
    static int Nodes(int layer) { return layer == 3 ? 1 : 4 >> Math.Min(layer, 6 - layer); }

    int Stage(SeasonDefinition s)
    {
        string k = Key(s, "", StorageKey.KOLayer);
        if (s.rounds == 0 && s.KoTeams > 0 && PlayerProfile.Storage.getInt(k, -1) < 0) Draw(s);
        return PlayerProfile.Storage.getInt(k, -1);
    }

    List<int[]> Ties(SeasonDefinition s)
    {
        int l = Stage(s);
        return (l < 0 ? new int[0] : l == 3 ? new[] { 3 } : new[] { l, 6 - l }).SelectMany(y => Enumerable.Range(0, Nodes(y)).Select(n => new[] { y, n })).ToList();
    }

    TeamDefinition[] Slot(SeasonDefinition s, int[] x)
    {
        return new[] { Team(s, PlayerProfile.Storage.getInt(KO(s, x, StorageKey.KOLeft), 0)), Team(s, PlayerProfile.Storage.getInt(KO(s, x, StorageKey.KORight), 0)) };
    }

    // 0 open, 1 won by the left side, 2 by the right: a tie goes to the first side to win more than half of KoBestof games.
    int Winner(SeasonDefinition s, int[] x)
    {
        return PlayerProfile.Storage.getInt(KO(s, x, StorageKey.KOWinsLeft), 0) * 2 > s.KoBestof ? 1 : PlayerProfile.Storage.getInt(KO(s, x, StorageKey.KOWinsRight), 0) * 2 > s.KoBestof ? 2 : 0;
    }

    bool Open(SeasonDefinition s, int[] x) { return Slot(s, x)[1] != null && Winner(s, x) == 0; }

    int[] Tie(SeasonDefinition s, TeamDefinition team) { return Ties(s).FirstOrDefault(x => Open(s, x) && Slot(s, x).Contains(team)); }

    void Put(SeasonDefinition s, int[] x, int side, TeamDefinition t) { PlayerProfile.Storage.setInt(KO(s, x, side == 0 ? StorageKey.KOLeft : StorageKey.KORight), t.uniqueId); }

    // Qualifiers: the group winners, then the runners-up, then the thirds..., each by the table; the best meets the worst,
    // the ties placed on the left and right start layers in turn.
    void Draw(SeasonDefinition s)
    {
        List<List<TeamDefinition>> tables = Groups(s).Select(g => Table(s, g)).ToList();
        List<TeamDefinition> q = new List<TeamDefinition>();
        int n = Math.Min(s.KoTeams, s.teams.Count), l = 4 - (int)Math.Log2(n);
        for (int p = 0; q.Count < n; p++) q.AddRange(Table(s, tables.Where(g => g.Count > p).Select(g => g[p])));
        for (int i = 0; i < n / 2; i++)
        {
            int[] x = { i % 2 == 0 ? l : 6 - l, i / 2 };
            Put(s, x, 0, q[i]);
            Put(s, x, 1, q[n - 1 - i]);
        }
        PlayerProfile.Storage.setInt(Key(s, "", StorageKey.KOLayer), l);
    }

    public bool isKOPhase(SeasonDefinition s, TeamDefinition team)
    {
        return team != null && Stage(s) >= 0 && Enumerable.Range(0, 7).Any(y => Enumerable.Range(0, Nodes(y)).Any(n => Slot(s, new[] { y, n }).Contains(team)));
    }

    public void loadSeasonKO(SeasonDefinition s, int layer, int node, out TeamDefinition left, out TeamDefinition right, out int winsLeft, out int winsRight)
    {
        int[] x = { layer, node };
        TeamDefinition[] m = Slot(s, x);
        left = m[0];
        right = m[1];
        winsLeft = PlayerProfile.Storage.getInt(KO(s, x, StorageKey.KOWinsLeft), 0);
        winsRight = PlayerProfile.Storage.getInt(KO(s, x, StorageKey.KOWinsRight), 0);
    }

    public string loadSeasonKOscores(SeasonDefinition s, int layer, int node) { return PlayerProfile.Storage.getString(KO(s, new[] { layer, node }, StorageKey.KOScores), ""); }

    public TeamDefinition getOpponent(SeasonDefinition s, TeamDefinition team, ref bool isLeftTeamPlaying)
    {
        int round = loadSeasonValue(s, StorageKey.SeasonRound);
        int[] x = round > s.rounds ? Tie(s, team) : null;
        TeamDefinition[] m = round <= s.rounds ? Round(s, round).Find(p => p.Contains(team)) : x == null ? null : Slot(s, x);
        if (m == null) return null;
        isLeftTeamPlaying = m[0] == team;
        return m[isLeftTeamPlaying ? 1 : 0];
    }

    // A game of the pair: team1's with the given result, any other with a random score. Returns 1 if the left side won, 2 the right, 0 a draw.
    int Play(TeamDefinition[] m, TeamDefinition team1, Game.Team winner, int score1, int score2, out int a, out int b)
    {
        if (m.Contains(team1))
        {
            bool left = m[0] == team1;
            a = left ? score1 : score2;
            b = left ? score2 : score1;
            return winner == Game.Team.None ? 0 : (winner == Game.Team.Team1) == left ? 1 : 2;
        }
        a = UnityEngine.Random.Range(0, 5);
        b = UnityEngine.Random.Range(0, 5);
        return a > b ? 1 : a < b ? 2 : 0;
    }

    // Plays team1's match of this round or knockout stage with its result and every other with a random score, then moves on:
    // the next round, the knockout drawn after the last round; in the knockout the next game of each open tie (all others to
    // their end once team1's tie is decided), and the next stage when every tie is decided. Saves the storage.
    public void simuRound(SeasonDefinition s, TeamDefinition team1, TeamDefinition team2, Game.Team winner, int score1, int score2)
    {
        int round = loadSeasonValue(s, StorageKey.SeasonRound), a, b;
        if (round <= s.rounds)
        {
            foreach (TeamDefinition[] m in Round(s, round))
            {
                int w = Play(m, team1, winner, score1, score2, out a, out b);
                for (int i = 0; i < 2; i++)
                {
                    Add(s, m[i], StorageKey.SeasonGoals, i == 0 ? a : b);
                    Add(s, m[i], StorageKey.SeasonGoalsAgainst, i == 0 ? b : a);
                    Add(s, m[i], w == 0 ? StorageKey.SeasonDraws : w == i + 1 ? StorageKey.SeasonWon : StorageKey.SeasonLost, 1);
                    Add(s, m[i], StorageKey.SeasonPoints, w == 0 ? 1 : w == i + 1 ? 3 : 0);
                }
            }
            foreach (List<TeamDefinition> g in Groups(s))
            {
                List<TeamDefinition> table = Table(s, g);
                foreach (TeamDefinition t in table)
                {
                    PlayerProfile.Storage.setInt(Key(s, t.uniqueId, StorageKey.SeasonRankLast), loadSeasonTeamValue(s, t, StorageKey.SeasonRankCurrent));
                    PlayerProfile.Storage.setInt(Key(s, t.uniqueId, StorageKey.SeasonRankCurrent), table.IndexOf(t) + 1);
                }
            }
            PlayerProfile.Storage.setInt(Key(s, "", StorageKey.SeasonRound), round + 1);
            if (round == s.rounds && s.KoTeams > 0) Draw(s);
        }
        else if (Ties(s).Any(x => Open(s, x)))
        {
            do
            {
                foreach (int[] x in Ties(s).Where(x => Open(s, x)).ToList())
                {
                    int w = Play(Slot(s, x), team1, winner, score1, score2, out a, out b);
                    if (w > 0) PlayerProfile.Storage.addInt(KO(s, x, w == 1 ? StorageKey.KOWinsLeft : StorageKey.KOWinsRight), 1);
                    string scores = loadSeasonKOscores(s, x[0], x[1]);
                    PlayerProfile.Storage.setString(KO(s, x, StorageKey.KOScores), (scores == "" ? "" : scores + ", ") + a + "-" + b);
                }
            } while (Tie(s, team1) == null && Ties(s).Any(x => Open(s, x)));

            int l = Stage(s);
            if (l < 3 && !Ties(s).Any(x => Open(s, x)))
            {
                foreach (int[] x in Ties(s))
                    Put(s, new[] { x[0] < 3 ? x[0] + 1 : x[0] - 1, x[1] / 2 }, x[0] == 2 ? 0 : x[0] == 4 ? 1 : x[1] % 2, Slot(s, x)[Winner(s, x) - 1]);
                PlayerProfile.Storage.setInt(Key(s, "", StorageKey.KOLayer), l + 1);
            }
        }
        PlayerProfile.Save();
    }

    TeamDefinition Player(SeasonDefinition s)
    {
        PlayerProfile p = GameEngineSingleton<PlayerProfile>.Instance;
        return Team(s, p.GetSeasonTeam(s, p.selectedGameModeDefinition));
    }

    // The player's team has no match left: final played, knocked out, not qualified, or the last round played with no knockout.
    public bool isSeasonFinished(SeasonDefinition s)
    {
        TeamDefinition t = Player(s);
        return t != null && loadSeasonValue(s, StorageKey.SeasonRound) > s.rounds && Tie(s, t) == null;
    }

    // 1 the winner, 2 the losing finalist, 3 a losing semi-finalist, 5 quarter-final, 9 round of 16, 0 not qualified;
    // with no knockout the final rank.
    public int GetSeasonResult(SeasonDefinition s, out string qualifier)
    {
        TeamDefinition t = Player(s);
        if (s.KoTeams == 0)
        {
            int rank = loadSeasonTeamValue(s, t, StorageKey.SeasonRankCurrent);
            qualifier = rank == 1 ? "CHAMPION" : "RANK " + rank;
            return rank;
        }
        int d = Enumerable.Range(0, 7).Where(y => Enumerable.Range(0, Nodes(y)).Any(n => Slot(s, new[] { y, n }).Contains(t))).Select(y => Math.Abs(3 - y)).DefaultIfEmpty(4).Min();
        int[] f = { 3, 0 };
        bool won = d == 0 && Winner(s, f) > 0 && Slot(s, f)[Winner(s, f) - 1] == t;
        qualifier = won ? "CHAMPION" : new[] { "FINALIST", "SEMI-FINAL", "QUARTER-FINAL", "ROUND OF 16", "NOT QUALIFIED" }[d];
        return won ? 1 : d == 4 ? 0 : (1 << d) + 1;
    }
}
