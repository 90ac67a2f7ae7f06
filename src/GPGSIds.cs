// This file is auto-generated. Order of strings is not guaranteed to be stable across uses.
public static class GPGSIds {
    /// <summary>
    /// Generated value. Manual edits are lost when the file is regenerated.
    /// </summary>
    public const string leaderboard_high_scores = "LEADERBOARD_ID_PLACEHOLDER";
}
