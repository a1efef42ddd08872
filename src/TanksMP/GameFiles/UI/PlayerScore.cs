/*
 * Holds one client id with its score as a serializable value type.
 */
using System;

[Serializable]
public struct PlayerScore
{
    public int clientId;
    public int score;

    public PlayerScore(int clientId, int score)
    {
        this.clientId = clientId;
        this.score = score;
    }
}
