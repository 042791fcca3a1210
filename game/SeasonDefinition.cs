using System;
using System.Collections.Generic;
using UnityEngine;

// A season: its teams, round-robin rounds (isEM: in groups of four), its knockout (KoTeams 0: none; KoBestof games a tie)
// and the videos that unlock it; the watched count is saved in GameEngineStorage.
[Serializable]
public class SeasonDefinition
{
    public string seasonName;
    public List<TeamDefinition> teams = new List<TeamDefinition>();
    public int rounds;
    public bool isEM;
    public int KoTeams;
    public int KoBestof = 1;
    public Sprite spriteLogo = new Sprite();
    public int videosToUnlock;

    public bool IsLocked()
    {
        return RequiresVideoWatchToUnlock();
    }

    public bool RequiresVideoWatchToUnlock()
    {
        return GetVideosToWatchLeft() > 0;
    }

    public int GetVideosToWatchLeft()
    {
        return Math.Max(0, videosToUnlock - PlayerProfile.Storage.getInt("Videos." + seasonName, 0));
    }

    public void IncWatchedVideos()
    {
        PlayerProfile.Storage.addInt("Videos." + seasonName, 1);
        PlayerProfile.Save();
    }
}
