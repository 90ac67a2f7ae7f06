using UnityEngine;

/// <summary>
/// Pooled pickup that rides on its tile, so it is in reach even while the tile is still rising.
/// </summary>
public class Coin : MonoBehaviour
{
    public float height = 1;

    Tile tile;

    public void ActivateCoin(Tile target)
    {
        tile = target;
        Update();
    }

    public void Reset()
    {
        tile = null;
    }

    void Update()
    {
        if (tile)
        {
            transform.position = tile.transform.position + Vector3.up * height;
        }
    }
}
