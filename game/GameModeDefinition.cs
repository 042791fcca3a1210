using System;
using System.Collections.Generic;

// A game mode: its season menu's title and which seasons it shows (filterSeasons null: all).
[Serializable]
public class GameModeDefinition
{
    public string seasonsMenuTitle;
    public List<SeasonDefinition> filterSeasons;
    public SeasonDefinition seasonDefinition;
}
