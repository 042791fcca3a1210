using System;
using System.Collections.Generic;

// The shipped game modes and seasons (in Unity, inspector data). Each call builds them anew; a team is one object that
// all its seasons share.
public static class SeasonData
{
    public static List<GameModeDefinition> GameModes()
    {
        GameModeDefinition seasons = new GameModeDefinition();
        seasons.seasonsMenuTitle = "SEASONS";

        List<GameModeDefinition> gameModes = new List<GameModeDefinition>();
        gameModes.Add(seasons);
        return gameModes;
    }

    public static List<SeasonDefinition> Seasons()
    {
        // Every team with its short name; its uniqueId, which saved seasons keep, is its place in this list from 1.
        List<TeamDefinition> teams = new List<TeamDefinition>();
        AddTeam(teams, "Russia", "RUS");
        AddTeam(teams, "Croatia", "CRO");
        AddTeam(teams, "Romania", "ROU");
        AddTeam(teams, "Austria", "AUT");
        AddTeam(teams, "Belgium", "BEL");
        AddTeam(teams, "France", "FRA");
        AddTeam(teams, "Portugal", "POR");
        AddTeam(teams, "Turkey", "TUR");
        AddTeam(teams, "England", "ENG");
        AddTeam(teams, "Ireland", "IRL");
        AddTeam(teams, "Poland", "POL");
        AddTeam(teams, "Wales", "WAL");
        AddTeam(teams, "Slovakia", "SVK");
        AddTeam(teams, "Northern Ireland", "NIR");
        AddTeam(teams, "Czech Republic", "CZE");
        AddTeam(teams, "Sweden", "SWE");
        AddTeam(teams, "Iceland", "ISL");
        AddTeam(teams, "Germany", "GER");
        AddTeam(teams, "Italy", "ITA");
        AddTeam(teams, "Switzerland", "SUI");
        AddTeam(teams, "Spain", "ESP");
        AddTeam(teams, "Hungary", "HUN");
        AddTeam(teams, "Albania", "ALB");
        AddTeam(teams, "Ukraine", "UKR");
        AddTeam(teams, "Netherlands", "NED");

        // The Netherlands are unlocked by a video.
        TeamsNamed(teams, "Netherlands")[0].videosToUnlock = 1;

        // The Euro of 2016: its 24 teams in groups of four, then a knockout of 16 in single games.
        SeasonDefinition france2016 = new SeasonDefinition();
        france2016.seasonName = "FRANCE 2016";
        france2016.teams = TeamsNamed(teams, "Russia", "Croatia", "Romania", "Austria", "Belgium", "France", "Portugal", "Turkey",
            "England", "Ireland", "Poland", "Wales", "Slovakia", "Northern Ireland", "Czech Republic", "Sweden", "Iceland", "Germany",
            "Italy", "Switzerland", "Spain", "Hungary", "Albania", "Ukraine");
        france2016.rounds = 3;
        france2016.isEM = true;
        france2016.KoTeams = 16;

        // A league whose best four play a knockout, best of three.
        SeasonDefinition mastersLeague = new SeasonDefinition();
        mastersLeague.seasonName = "MASTERS LEAGUE";
        mastersLeague.teams = TeamsNamed(teams, "Belgium", "England", "France", "Germany", "Italy", "Netherlands", "Portugal", "Spain");
        mastersLeague.rounds = 7;
        mastersLeague.KoTeams = 4;
        mastersLeague.KoBestof = 3;

        // A league with no knockout, unlocked by two videos.
        SeasonDefinition legends = new SeasonDefinition();
        legends.seasonName = "LEGENDS";
        legends.teams = TeamsNamed(teams, "Germany", "Italy", "Netherlands", "Spain");
        legends.rounds = 6;
        legends.videosToUnlock = 2;

        List<SeasonDefinition> seasons = new List<SeasonDefinition>();
        seasons.Add(france2016);
        seasons.Add(mastersLeague);
        seasons.Add(legends);
        return seasons;
    }

    static void AddTeam(List<TeamDefinition> teams, string name, string nameShort)
    {
        TeamDefinition team = new TeamDefinition();
        team.uniqueId = teams.Count + 1;
        team.nameTeam = name;
        team.nameShort = nameShort;
        teams.Add(team);
    }

    // The teams of those names, in the order of the team list.
    static List<TeamDefinition> TeamsNamed(List<TeamDefinition> teams, params string[] names)
    {
        List<TeamDefinition> named = new List<TeamDefinition>();
        foreach (TeamDefinition team in teams)
        {
            if (Array.IndexOf(names, team.nameTeam) >= 0)
                named.Add(team);
        }
        return named;
    }
}
