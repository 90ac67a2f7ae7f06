/*
 * Holds the current score in memory and keeps coins, high score and games played in PlayerPrefs.
 * Setting Score raises the high score and the leaderboard entry when beaten, then notifies
 * OnScoreChange. Setting Coins refreshes the on-screen counter through GameManager. A retry resets
 * the score.
 */
using UnityEngine;
using System;
using GameAnalyticsSDK;

public class Stats : MonoBehaviour
{
    static Stats instance;
    int score;

    public event Action<int> OnScoreChange;

    public static Stats Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<Stats>();
            }

            return instance;
        }
    }

    public int Score
    {
        get
        {
            return score;
        }

        set
        {
            score = value;

            // Only a strictly higher score is saved and submitted, so a tie leaves the leaderboard
            // alone.
            if (score > HighScore)
            {
                HighScore = score;
                Leaderboards.instance.AddScoreToLeaderboard(HighScore);
            }

            if (OnScoreChange != null)
            {
                OnScoreChange(value);
            }
        }
    }

    public int Coins
    {
        get
        {
            return PlayerPrefs.GetInt("Coins");
        }

        set
        {
            PlayerPrefs.SetInt("Coins", value);
            // Every coin change, from a pickup or a purchase, refreshes the counter.
            GameManager.Instance.UpdateCoinsCounter();
        }
    }

    public int HighScore
    {
        get
        {
            return PlayerPrefs.GetInt("HS");
        }

        set
        {
            PlayerPrefs.SetInt("HS", value);
        }
    }

    public int GamesPlayed
    {
        get
        {
            return PlayerPrefs.GetInt("GP");
        }

        set
        {
            PlayerPrefs.SetInt("GP", value);
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Reset()
    {
        // Going through the property fires OnScoreChange(0), so listeners see the reset.
        Score = 0;
    }

    void OnEnable()
    {
        UIManager.OnRetry += Reset;
    }

    void OnDisable()
    {
        UIManager.OnRetry -= Reset;
    }
}
