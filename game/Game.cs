// The match: its teams, as a result reads them (None: a draw).
public class Game
{
    public enum Team { None, Team1, Team2 }
}
