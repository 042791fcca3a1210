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
    public int games, won, draws, lost, points, rankRelative;

    // True for a team unlocked by videos that is still locked (locked) or already unlocked (unlocked).
    public bool RequiresVideoWatchToUnlock(bool locked, bool unlocked)
    {
        return videosToUnlock > 0 && (PlayerProfile.Storage.getInt("Videos.Team." + uniqueId, 0) < videosToUnlock ? locked : unlocked);
    }

    public void IncWatchedVideos() { PlayerProfile.Storage.addInt("Videos.Team." + uniqueId, 1); PlayerProfile.Save(); }
}
