using UnityEngine;

/// <summary>
/// The type of TimeReversal's effect controller; it does nothing yet.
/// </summary>
public class WarpSpeed : MonoBehaviour
{
}
