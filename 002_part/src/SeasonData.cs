using System.Collections.Generic;

// The shipped game modes and seasons (in Unity, inspector data). Teams are shared between seasons; each call builds them anew.
public static class SeasonData
{
    public static List<GameModeDefinition> GameModes()
    {
        return new List<GameModeDefinition> { new GameModeDefinition { seasonsMenuTitle = "SEASONS" } };
    }

    public static List<SeasonDefinition> Seasons()
    {
        string[] names = ("Russia,Croatia,Romania,Austria,Belgium,France,Portugal,Turkey,England,Ireland,Poland,Wales,Slovakia,Northern Ireland,"
            + "Czech Republic,Sweden,Iceland,Germany,Italy,Switzerland,Spain,Hungary,Albania,Ukraine,Netherlands").Split(',');
        string[] shorts = "RUS CRO ROU AUT BEL FRA POR TUR ENG IRL POL WAL SVK NIR CZE SWE ISL GER ITA SUI ESP HUN ALB UKR NED".Split(' ');
        List<TeamDefinition> t = new List<TeamDefinition>();
        for (int i = 0; i < names.Length; i++)
            t.Add(new TeamDefinition { uniqueId = i + 1, nameTeam = names[i], nameShort = shorts[i], videosToUnlock = i == 24 ? 1 : 0 });
        return new List<SeasonDefinition> {
            new SeasonDefinition { seasonName = "FRANCE 2016", teams = t.GetRange(0, 24), rounds = 3, isEM = true, KoTeams = 16 },
            new SeasonDefinition { seasonName = "MASTERS LEAGUE", teams = t.FindAll(x => "BEL ENG FRA GER ITA NED POR ESP".Contains(x.nameShort)), rounds = 7, KoTeams = 4, KoBestof = 3 },
            new SeasonDefinition { seasonName = "LEGENDS", teams = t.FindAll(x => "GER ITA NED ESP".Contains(x.nameShort)), rounds = 6, videosToUnlock = 2 }
        };
    }
}
