using System.Collections.Generic;
using SimpleJSONMoehre;

// The player's choices and the shipped seasons and game modes. Per season and game mode the running flag, the team and
// the last played season are kept in GameEngineStorage; a season's values under "Season.<name>.", which ResetSeason
// removes together with SeasonManager's values.
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
    public List<SeasonDefinition> seasonDefinitions = SeasonData.Seasons();
    public List<GameModeDefinition> gameModeDefinitions = SeasonData.GameModes();
    public GameModeDefinition selectedGameModeDefinition;
    public TeamDefinition selectedTeam1;
    public TeamDefinition selectedTeam2;
    public bool homeMatch;
    public bool demo;
    public string returnToMenuAfterGame;

    public static Plist Storage
    {
        get
        {
            return GameEngineSingleton<GameEngineStorage>.Instance.plist;
        }
    }

    public static void Save()
    {
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }

    // The storage key of a season's value.
    public static string Key(SeasonDefinition season, string key)
    {
        return "Season." + season.seasonName + "." + key;
    }

    public bool IsSeasonRunning(SeasonDefinition season)
    {
        return Storage.getBool(Key(season, "Running"), false);
    }

    public void SetSeasonRunning(SeasonDefinition season, bool running)
    {
        Storage.setBool(Key(season, "Running"), running);
        Save();
    }

    // The uniqueId of the season's team in the game mode, 0 for none.
    public int GetSeasonTeam(SeasonDefinition season, GameModeDefinition gameMode)
    {
        return Storage.getInt(Key(season, "Team." + gameMode.seasonsMenuTitle), 0);
    }

    public void SetSeasonTeam(SeasonDefinition season, GameModeDefinition gameMode, TeamDefinition team)
    {
        Storage.setInt(Key(season, "Team." + gameMode.seasonsMenuTitle), team.uniqueId);
        Save();
    }

    public TeamDefinition GetTeamByUniqueId(int uniqueId)
    {
        foreach (SeasonDefinition season in seasonDefinitions)
        {
            foreach (TeamDefinition team in season.teams)
            {
                if (team.uniqueId == uniqueId)
                    return team;
            }
        }
        return null;
    }

    public string GetLastPlayedSeason(GameModeDefinition gameMode)
    {
        return Storage.getString("LastSeason." + gameMode.seasonsMenuTitle, null);
    }

    public void SetLastPlayedSeason(SeasonDefinition season, GameModeDefinition gameMode)
    {
        Storage.setString("LastSeason." + gameMode.seasonsMenuTitle, season.seasonName);
        Save();
    }

    public void ResetSeason(SeasonDefinition season)
    {
        Storage.removePrefix(Key(season, ""));
    }
}
