using System;
using System.Collections.Generic;

// The season rules: round robin in one table or in groups of four (win 3 points, draw 1), then a knockout of the best,
// KoBestof games a tie. Values are kept in GameEngineStorage under "Season.<name>." (teams by uniqueId, slots by layer and node).
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
    public enum StorageKey
    {
        SeasonRound, SeasonRankCurrent, SeasonRankLast, SeasonPoints, SeasonWon, SeasonDraws, SeasonLost, SeasonGoals, SeasonGoalsAgainst,
        KOLayer, KOLeft, KORight, KOWinsLeft, KOWinsRight, KOScores
    }

    // Knockout layers 0-2 the left half (round of 16, quarter-, semi-final), 3 the final, 4-6 the right half mirrored.
    static readonly int[] nodesInLayer = { 4, 2, 1, 1, 1, 2, 4 };
    const int finalLayer = 3;

    class KnockoutSlot
    {
        public int layer;
        public int node;

        public KnockoutSlot(int layer, int node)
        {
            this.layer = layer;
            this.node = node;
        }
    }

    // A game's two teams; the left one plays at home.
    class Match
    {
        public TeamDefinition left;
        public TeamDefinition right;

        public Match(TeamDefinition left, TeamDefinition right)
        {
            this.left = left;
            this.right = right;
        }

        public bool Has(TeamDefinition team)
        {
            return left == team || right == team;
        }
    }

    // A season-wide key is the key's name, a team's starts with its uniqueId and a slot's with "KO": they never collide.
    string SeasonKey(SeasonDefinition season, StorageKey key)
    {
        return PlayerProfile.Key(season, key.ToString());
    }

    string TeamKey(SeasonDefinition season, TeamDefinition team, StorageKey key)
    {
        return PlayerProfile.Key(season, team.uniqueId + "." + key);
    }

    string SlotKey(SeasonDefinition season, KnockoutSlot slot, StorageKey key)
    {
        return PlayerProfile.Key(season, "KO" + slot.layer + slot.node + "." + key);
    }

    int LoadSlotValue(SeasonDefinition season, KnockoutSlot slot, StorageKey key)
    {
        return PlayerProfile.Storage.getInt(SlotKey(season, slot, key), 0);
    }

    int LoadTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey key)
    {
        return PlayerProfile.Storage.getInt(TeamKey(season, team, key), 0);
    }

    void AddTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey key, int amount)
    {
        PlayerProfile.Storage.addInt(TeamKey(season, team, key), amount);
    }

    TeamDefinition FindTeam(SeasonDefinition season, int uniqueId)
    {
        foreach (TeamDefinition team in season.teams)
        {
            if (team.uniqueId == uniqueId)
                return team;
        }
        return null;
    }

    public bool hasSeasonGotRoundRobin(SeasonDefinition season)
    {
        return season.rounds > 0;
    }

    public bool hasSeasonGotKOphase(SeasonDefinition season)
    {
        return season.KoTeams > 0;
    }

    // The round to play next is 1 before the first match.
    public int loadSeasonValue(SeasonDefinition season, StorageKey key)
    {
        int defaultValue = key == StorageKey.SeasonRound ? 1 : 0;
        return PlayerProfile.Storage.getInt(SeasonKey(season, key), defaultValue);
    }

    public int loadSeasonTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey key)
    {
        int value = LoadTeamValue(season, team, key);

        // Before the first round the rank is the place in the group.
        if (value == 0 && key == StorageKey.SeasonRankCurrent)
        {
            foreach (List<TeamDefinition> group in Groups(season))
            {
                if (group.Contains(team))
                    return group.IndexOf(team) + 1;
            }
        }
        return value;
    }

    // League: one group of all teams; EM: groups of four; both in name order.
    List<List<TeamDefinition>> Groups(SeasonDefinition season)
    {
        List<TeamDefinition> teams = new List<TeamDefinition>(season.teams);
        teams.Sort(delegate (TeamDefinition x, TeamDefinition y)
        {
            return string.Compare(x.nameTeam, y.nameTeam);
        });

        int groupSize = season.isEM ? 4 : Math.Max(1, teams.Count);
        List<List<TeamDefinition>> groups = new List<List<TeamDefinition>>();
        for (int i = 0; i < teams.Count; i += groupSize)
            groups.Add(teams.GetRange(i, Math.Min(groupSize, teams.Count - i)));
        return groups;
    }

    // Table order: points, then goal difference, then goals scored.
    bool RanksAbove(SeasonDefinition season, TeamDefinition team, TeamDefinition other)
    {
        int points = LoadTeamValue(season, team, StorageKey.SeasonPoints);
        int otherPoints = LoadTeamValue(season, other, StorageKey.SeasonPoints);
        if (points != otherPoints)
            return points > otherPoints;

        int goals = LoadTeamValue(season, team, StorageKey.SeasonGoals);
        int otherGoals = LoadTeamValue(season, other, StorageKey.SeasonGoals);
        int difference = goals - LoadTeamValue(season, team, StorageKey.SeasonGoalsAgainst);
        int otherDifference = otherGoals - LoadTeamValue(season, other, StorageKey.SeasonGoalsAgainst);
        if (difference != otherDifference)
            return difference > otherDifference;
        return goals > otherGoals;
    }

    // Teams level on everything keep their given order.
    List<TeamDefinition> Table(SeasonDefinition season, List<TeamDefinition> teams)
    {
        List<TeamDefinition> table = new List<TeamDefinition>();
        foreach (TeamDefinition team in teams)
        {
            int place = 0;
            while (place < table.Count && !RanksAbove(season, team, table[place]))
                place++;
            table.Insert(place, team);
        }
        return table;
    }

    public List<TeamDefinition> sortSeason(SeasonDefinition season, TeamDefinition team)
    {
        int groupindex = 0;
        return sortSeasonEM(season, team, ref groupindex);
    }

    // Fills the table fields; groupindex: the index of the first team of the team's group.
    public List<TeamDefinition> sortSeasonEM(SeasonDefinition season, TeamDefinition team, ref int groupindex)
    {
        List<TeamDefinition> sorted = new List<TeamDefinition>();
        foreach (List<TeamDefinition> group in Groups(season))
        {
            if (group.Contains(team))
                groupindex = sorted.Count;

            foreach (TeamDefinition entry in Table(season, group))
            {
                entry.won = LoadTeamValue(season, entry, StorageKey.SeasonWon);
                entry.draws = LoadTeamValue(season, entry, StorageKey.SeasonDraws);
                entry.lost = LoadTeamValue(season, entry, StorageKey.SeasonLost);
                entry.games = entry.won + entry.draws + entry.lost;
                entry.points = LoadTeamValue(season, entry, StorageKey.SeasonPoints);

                // above 0: moved up since the round before
                int rankLast = LoadTeamValue(season, entry, StorageKey.SeasonRankLast);
                entry.rankRelative = rankLast == 0 ? 0 : rankLast - LoadTeamValue(season, entry, StorageKey.SeasonRankCurrent);
                sorted.Add(entry);
            }
        }
        return sorted;
    }

    // The round's matches by the circle method in each group, home and away alternating; then the return legs.
    List<Match> RoundMatches(SeasonDefinition season, int round)
    {
        List<Match> matches = new List<Match>();
        foreach (List<TeamDefinition> group in Groups(season))
        {
            // An odd group: the team against the empty place rests.
            if (group.Count % 2 == 1)
                group.Add(null);
            int turning = group.Count - 1;
            int turn = (round - 1) % turning;
            int leg = (round - 1) / turning;

            for (int i = 0; i < group.Count / 2; i++)
            {
                TeamDefinition first = i == 0 ? group[turning] : group[(turn + i) % turning];
                TeamDefinition second = group[(turn + turning - i) % turning];
                if (first == null || second == null)
                    continue;

                if ((turn + i + leg) % 2 == 0)
                {
                    matches.Add(new Match(first, second));
                }
                else
                {
                    matches.Add(new Match(second, first));
                }
            }
        }
        return matches;
    }

    // The left layer now played, -1 before the draw; a season with no round robin is drawn when first asked.
    int CurrentStage(SeasonDefinition season)
    {
        string key = SeasonKey(season, StorageKey.KOLayer);
        if (season.rounds == 0 && season.KoTeams > 0 && PlayerProfile.Storage.getInt(key, -1) < 0)
            Draw(season);
        return PlayerProfile.Storage.getInt(key, -1);
    }

    // The stage's ties: the left layer's, then the mirrored right layer's.
    List<KnockoutSlot> StageSlots(SeasonDefinition season)
    {
        List<KnockoutSlot> slots = new List<KnockoutSlot>();
        int layer = CurrentStage(season);
        if (layer < 0)
            return slots;

        for (int node = 0; node < nodesInLayer[layer]; node++)
            slots.Add(new KnockoutSlot(layer, node));
        if (layer != finalLayer)
        {
            for (int node = 0; node < nodesInLayer[6 - layer]; node++)
                slots.Add(new KnockoutSlot(6 - layer, node));
        }
        return slots;
    }

    Match SlotTeams(SeasonDefinition season, KnockoutSlot slot)
    {
        TeamDefinition left = FindTeam(season, LoadSlotValue(season, slot, StorageKey.KOLeft));
        TeamDefinition right = FindTeam(season, LoadSlotValue(season, slot, StorageKey.KORight));
        return new Match(left, right);
    }

    void PlaceTeam(SeasonDefinition season, KnockoutSlot slot, bool onLeft, TeamDefinition team)
    {
        PlayerProfile.Storage.setInt(SlotKey(season, slot, onLeft ? StorageKey.KOLeft : StorageKey.KORight), team.uniqueId);
    }

    // A tie goes to the first side to win more than half of KoBestof games.
    bool HasWonTie(SeasonDefinition season, KnockoutSlot slot, StorageKey winsOfSide)
    {
        return LoadSlotValue(season, slot, winsOfSide) * 2 > season.KoBestof;
    }

    TeamDefinition TieWinner(SeasonDefinition season, KnockoutSlot slot)
    {
        if (HasWonTie(season, slot, StorageKey.KOWinsLeft))
            return SlotTeams(season, slot).left;
        if (HasWonTie(season, slot, StorageKey.KOWinsRight))
            return SlotTeams(season, slot).right;
        return null;
    }

    // The stage's ties with both teams and no winner yet.
    List<KnockoutSlot> OpenTies(SeasonDefinition season)
    {
        List<KnockoutSlot> openTies = new List<KnockoutSlot>();
        foreach (KnockoutSlot slot in StageSlots(season))
        {
            if (SlotTeams(season, slot).right != null && TieWinner(season, slot) == null)
                openTies.Add(slot);
        }
        return openTies;
    }

    KnockoutSlot OpenTieOf(SeasonDefinition season, TeamDefinition team)
    {
        foreach (KnockoutSlot slot in OpenTies(season))
        {
            if (SlotTeams(season, slot).Has(team))
                return slot;
        }
        return null;
    }

    // How far the team got: 0 the final, 1 a semi-final, 2 a quarter-final, 3 the round of 16, 4 not in the knockout.
    int StepsToFinal(SeasonDefinition season, TeamDefinition team)
    {
        int steps = 4;
        for (int layer = 0; layer < nodesInLayer.Length; layer++)
        {
            for (int node = 0; node < nodesInLayer[layer]; node++)
            {
                if (SlotTeams(season, new KnockoutSlot(layer, node)).Has(team))
                    steps = Math.Min(steps, Math.Abs(finalLayer - layer));
            }
        }
        return steps;
    }

    // The draw: group winners, then runners-up, then thirds..., each by the table, until full; the best meets the worst,
    // the ties placed on the left and right start layer in turn (16 qualifiers start at layer 0, 8 at 1, 4 at 2, 2 at 3).
    void Draw(SeasonDefinition season)
    {
        List<List<TeamDefinition>> tables = new List<List<TeamDefinition>>();
        foreach (List<TeamDefinition> group in Groups(season))
            tables.Add(Table(season, group));

        int qualifierCount = Math.Min(season.KoTeams, season.teams.Count);
        List<TeamDefinition> qualifiers = new List<TeamDefinition>();
        for (int rank = 0; qualifiers.Count < qualifierCount; rank++)
        {
            List<TeamDefinition> teamsOfRank = new List<TeamDefinition>();
            foreach (List<TeamDefinition> table in tables)
            {
                if (table.Count > rank)
                    teamsOfRank.Add(table[rank]);
            }
            qualifiers.AddRange(Table(season, teamsOfRank));
        }

        int startLayer = 4 - (int)Math.Log2(qualifierCount);
        for (int i = 0; i < qualifierCount / 2; i++)
        {
            KnockoutSlot slot = new KnockoutSlot(i % 2 == 0 ? startLayer : 6 - startLayer, i / 2);
            PlaceTeam(season, slot, true, qualifiers[i]);
            PlaceTeam(season, slot, false, qualifiers[qualifierCount - 1 - i]);
        }
        PlayerProfile.Storage.setInt(SeasonKey(season, StorageKey.KOLayer), startLayer);
    }

    public bool isKOPhase(SeasonDefinition season, TeamDefinition team)
    {
        return team != null && CurrentStage(season) >= 0 && StepsToFinal(season, team) < 4;
    }

    public void loadSeasonKO(SeasonDefinition season, int layer, int node, out TeamDefinition left, out TeamDefinition right, out int winsLeft, out int winsRight)
    {
        KnockoutSlot slot = new KnockoutSlot(layer, node);
        Match match = SlotTeams(season, slot);
        left = match.left;
        right = match.right;
        winsLeft = LoadSlotValue(season, slot, StorageKey.KOWinsLeft);
        winsRight = LoadSlotValue(season, slot, StorageKey.KOWinsRight);
    }

    // The tie's game scores, e.g. "3-1, 0-2, 2-0".
    public string loadSeasonKOscores(SeasonDefinition season, int layer, int node)
    {
        return PlayerProfile.Storage.getString(SlotKey(season, new KnockoutSlot(layer, node), StorageKey.KOScores), "");
    }

    // The opponent in the round's match, else in the team's open tie; null for none.
    public TeamDefinition getOpponent(SeasonDefinition season, TeamDefinition team, ref bool isLeftTeamPlaying)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);
        Match match = null;
        if (round <= season.rounds)
        {
            foreach (Match roundMatch in RoundMatches(season, round))
            {
                if (roundMatch.Has(team))
                {
                    match = roundMatch;
                    break;
                }
            }
        }
        else
        {
            KnockoutSlot slot = OpenTieOf(season, team);
            if (slot != null)
                match = SlotTeams(season, slot);
        }

        if (match == null)
            return null;
        isLeftTeamPlaying = match.left == team;
        return isLeftTeamPlaying ? match.right : match.left;
    }

    // The player's game with its result, any other with a random score; returns the winner, null for a draw.
    TeamDefinition PlayGame(Match match, TeamDefinition playerTeam, Game.Team result, int score1, int score2, out int goalsLeft, out int goalsRight)
    {
        if (match.Has(playerTeam))
        {
            bool playerOnLeft = match.left == playerTeam;
            goalsLeft = playerOnLeft ? score1 : score2;
            goalsRight = playerOnLeft ? score2 : score1;
            if (result == Game.Team.None)
                return null;
            // Team1 is the player's side, Team2 the other.
            TeamDefinition opponent = playerOnLeft ? match.right : match.left;
            return result == Game.Team.Team1 ? playerTeam : opponent;
        }

        goalsLeft = UnityEngine.Random.Range(0, 5);
        goalsRight = UnityEngine.Random.Range(0, 5);
        if (goalsLeft > goalsRight)
            return match.left;
        if (goalsLeft < goalsRight)
            return match.right;
        return null;
    }

    // A win gives 3 points, a draw 1.
    void RecordGame(SeasonDefinition season, TeamDefinition team, int goals, int goalsAgainst, TeamDefinition winner)
    {
        AddTeamValue(season, team, StorageKey.SeasonGoals, goals);
        AddTeamValue(season, team, StorageKey.SeasonGoalsAgainst, goalsAgainst);

        StorageKey outcome = StorageKey.SeasonLost;
        int points = 0;
        if (winner == null)
        {
            outcome = StorageKey.SeasonDraws;
            points = 1;
        }
        else if (winner == team)
        {
            outcome = StorageKey.SeasonWon;
            points = 3;
        }
        AddTeamValue(season, team, outcome, 1);
        AddTeamValue(season, team, StorageKey.SeasonPoints, points);
    }

    // Plays the round or knockout stage, moves the season on and saves the storage.
    public void simuRound(SeasonDefinition season, TeamDefinition team1, TeamDefinition team2, Game.Team winner, int score1, int score2)
    {
        int round = loadSeasonValue(season, StorageKey.SeasonRound);
        int goalsLeft;
        int goalsRight;
        if (round <= season.rounds)
        {
            foreach (Match match in RoundMatches(season, round))
            {
                TeamDefinition matchWinner = PlayGame(match, team1, winner, score1, score2, out goalsLeft, out goalsRight);
                RecordGame(season, match.left, goalsLeft, goalsRight, matchWinner);
                RecordGame(season, match.right, goalsRight, goalsLeft, matchWinner);
            }

            // The new ranks; the ranks before are kept for the arrows.
            foreach (List<TeamDefinition> group in Groups(season))
            {
                List<TeamDefinition> table = Table(season, group);
                for (int i = 0; i < table.Count; i++)
                {
                    PlayerProfile.Storage.setInt(TeamKey(season, table[i], StorageKey.SeasonRankLast), loadSeasonTeamValue(season, table[i], StorageKey.SeasonRankCurrent));
                    PlayerProfile.Storage.setInt(TeamKey(season, table[i], StorageKey.SeasonRankCurrent), i + 1);
                }
            }

            // The next round; after the last one the knockout is drawn.
            PlayerProfile.Storage.setInt(SeasonKey(season, StorageKey.SeasonRound), round + 1);
            if (round == season.rounds && season.KoTeams > 0)
                Draw(season);
        }
        else if (OpenTies(season).Count > 0)
        {
            // The next game of each open tie; once team1's tie is decided, the others are played to their end.
            do
            {
                foreach (KnockoutSlot slot in OpenTies(season))
                {
                    Match tie = SlotTeams(season, slot);
                    TeamDefinition gameWinner = PlayGame(tie, team1, winner, score1, score2, out goalsLeft, out goalsRight);
                    if (gameWinner != null)
                        PlayerProfile.Storage.addInt(SlotKey(season, slot, gameWinner == tie.left ? StorageKey.KOWinsLeft : StorageKey.KOWinsRight), 1);

                    string scores = loadSeasonKOscores(season, slot.layer, slot.node);
                    if (scores != "")
                        scores += ", ";
                    PlayerProfile.Storage.setString(SlotKey(season, slot, StorageKey.KOScores), scores + goalsLeft + "-" + goalsRight);
                }
            } while (OpenTieOf(season, team1) == null && OpenTies(season).Count > 0);

            // The next stage: each winner moves a layer inward to node / 2, on the left side from an even node or the left
            // semi-final, else on the right side.
            int stage = CurrentStage(season);
            if (stage < finalLayer && OpenTies(season).Count == 0)
            {
                foreach (KnockoutSlot slot in StageSlots(season))
                {
                    int nextLayer = slot.layer < finalLayer ? slot.layer + 1 : slot.layer - 1;
                    bool onLeft = slot.node % 2 == 0;
                    if (slot.layer == 2)
                        onLeft = true;
                    if (slot.layer == 4)
                        onLeft = false;
                    PlaceTeam(season, new KnockoutSlot(nextLayer, slot.node / 2), onLeft, TieWinner(season, slot));
                }
                PlayerProfile.Storage.setInt(SeasonKey(season, StorageKey.KOLayer), stage + 1);
            }
        }
        PlayerProfile.Save();
    }

    TeamDefinition PlayerTeam(SeasonDefinition season)
    {
        PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
        return FindTeam(season, profile.GetSeasonTeam(season, profile.selectedGameModeDefinition));
    }

    // The player's team has no match left.
    public bool isSeasonFinished(SeasonDefinition season)
    {
        TeamDefinition team = PlayerTeam(season);
        return team != null && loadSeasonValue(season, StorageKey.SeasonRound) > season.rounds && OpenTieOf(season, team) == null;
    }

    // 1, 2, 3 for gold, silver, bronze; with no knockout the final rank.
    public int GetSeasonResult(SeasonDefinition season, out string qualifier)
    {
        TeamDefinition team = PlayerTeam(season);
        if (season.KoTeams == 0)
        {
            int rank = loadSeasonTeamValue(season, team, StorageKey.SeasonRankCurrent);
            qualifier = rank == 1 ? "CHAMPION" : "RANK " + rank;
            return rank;
        }

        int steps = StepsToFinal(season, team);
        if (team != null && steps == 0 && TieWinner(season, new KnockoutSlot(finalLayer, 0)) == team)
        {
            qualifier = "CHAMPION";
            return 1;
        }

        // By the steps to the final: 2 the losing finalist, 3 a losing semi-finalist, 5 a quarter-finalist, 9 a team of the
        // round of 16, 0 not qualified.
        int[] results = { 2, 3, 5, 9, 0 };
        string[] qualifiers = { "FINALIST", "SEMI-FINAL", "QUARTER-FINAL", "ROUND OF 16", "NOT QUALIFIED" };
        qualifier = qualifiers[steps];
        return results[steps];
    }
}
