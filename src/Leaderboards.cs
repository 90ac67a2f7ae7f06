using UnityEngine;

/// <summary>
/// Posts each new best score to the high-score leaderboard.
/// </summary>
public class Leaderboards : MonoBehaviour
{
    public static Leaderboards instance;

    void Awake()
    {
        instance = this;
    }

    public void AddScoreToLeaderboard(int score)
    {
        Social.ReportScore(score, GPGSIds.leaderboard_high_scores, success => print("Leaderboard post of " + score + (success ? " succeeded" : " failed")));
    }
}
