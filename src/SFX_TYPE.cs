/// <summary>
/// The value indexes SoundsManager's clips.
/// </summary>
public enum SFX_TYPE
{
    Move,
    Jump,
    Coin
}
