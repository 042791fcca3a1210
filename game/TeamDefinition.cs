using System;
using UnityEngine;

// A team, shared between seasons and known by its uniqueId; the table fields are filled by SeasonManager's sort.
[Serializable]
public class TeamDefinition
{
    public string nameTeam;
    public string nameShort;
    public int uniqueId;
    public Sprite logo = new Sprite();
    public int videosToUnlock;
    public int games;
    public int won;
    public int draws;
    public int lost;
    public int points;
    public int rankRelative;

    // For a team that videos unlock: locked while too few were watched, else unlocked; false for every other team.
    public bool RequiresVideoWatchToUnlock(bool locked, bool unlocked)
    {
        if (videosToUnlock <= 0)
            return false;
        if (PlayerProfile.Storage.getInt("Videos.Team." + uniqueId, 0) < videosToUnlock)
            return locked;
        return unlocked;
    }

    public void IncWatchedVideos()
    {
        PlayerProfile.Storage.addInt("Videos.Team." + uniqueId, 1);
        PlayerProfile.Save();
    }
}
