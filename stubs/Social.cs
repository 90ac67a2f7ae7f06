// Stand-in for the platform leaderboard service (UnityEngine.Social): no service can be had here, so
// it keeps each board's best score in memory, logs each report and answers that it took it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        public static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!bestScores.TryGetValue(board, out best) || score > best)
            {
                bestScores[board] = score;
            }
            Debug.Log("Leaderboard " + board + " got " + score);
            callback(true);
        }
    }
}
