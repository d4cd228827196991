/*
 * Plain data holders for a ranking: one player's entry, and a list of entries with the current
 * player's own power, rank and percent.
 */
using System.Collections.Generic;

public class PlayerScore
{
    public long playerNum;
    public string nickname;
    public long power;
    public long rank;
    public double percent;
}

public class PlayerScoreContainer
{
    public List<PlayerScore> combatPowers;
    public long myCombatPower;
    public int rank;
    public double percent;
}
