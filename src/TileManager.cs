/*
 * Pools amount tiles, hidden at zero scale 5 units below origin, and lays them out as a path where
 * each recycled tile goes 2 units from the previous one, forward or left. Play resets every pooled
 * tile in turn, and each Reset calls back into Reuse, so the path is rebuilt from the manager's
 * own position. Runs of same-direction tiles can carry a hurdle or a coin from Pooler. Discards
 * from TimeReversal feed tiles back through Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileManager : MonoBehaviour 
{
    #region Properties
    public static TileManager instance;

    public bool viewPortConstraint;

    public int amount;

    public GameObject tile;
    public Tile startingTile;

    /// <summary>
    /// Direction of the previously placed tile, compared with each new one to count runs.
    /// </summary>
    Vector3 lastDirection = Vector3.forward;

    [SerializeField] Vector3 referencePositon;
    [SerializeField] Transform referenceTile;

    List<Tile> tiles = new List<Tile>();
    public List<Tile> chain = new List<Tile>();
    #endregion


    private void Awake()
    {
        instance = this;

        referencePositon = transform.position;

        GenerateTiles();
    }

    void GenerateTiles() 
    {
        referenceTile = this.transform;

        for (int i=0; i<amount; i++)
        {
            GameObject newTile = Instantiate(tile, Vector3.down * 5f, Quaternion.identity, this.transform);

            newTile.name = "Tile# " + i;
            newTile.transform.localScale = Vector3.zero;
                
            var tileComp = newTile.GetComponent<Tile>();
            tiles.Add(tileComp);
        }
    }

    void SetTileOnGrid(Tile tile) 
    {
        var value = Randomizer.GetBiasedRandomNumber(0f, 1f, 0.5f);
        // A value above DifficultyFactor keeps the last direction, and any other value turns to
        // the other axis. With a factor of 0.3 a value of 0.6 goes straight, so higher factors
        // turn more often.
        var direction = value > GameManager.Instance.DifficultyFactor ? lastDirection : (lastDirection == Vector3.forward ? Vector3.left : Vector3.forward);

        var referenceViewportPoint = Camera.main.WorldToViewportPoint(referenceTile.position);
        tile.viewPortPoint = referenceViewportPoint;

        if (viewPortConstraint)
        {
            // Near the right edge of the view the path is forced left and near the left edge
            // forced forward, overriding the random choice.
            if (referenceViewportPoint.x >= 0.7f)
            {
                direction = Vector3.left;
            }
            else if (referenceViewportPoint.x <= 0.25f)
            {
                direction = Vector3.forward;
            }
        }

        var newTilePosition = referencePositon + direction * 2f;

        tile.direction = direction;

        tile.Pop(newTilePosition, Vector3.one * 2);
        referenceTile = tile.transform;

        #region Path
        referencePositon = newTilePosition;
        #endregion

        tile.Expired = false;

        // A turning tile clears the run without joining it, so three more tiles in that direction
        // fill the chain. The third spawns a hurdle on chain[1], and the chain then empties.
        if (direction == lastDirection && chain.Count < 3)
        {
            chain.Add(tile);
        }
        else if (chain.Count < 3)
        {
            chain.Clear();
        }

        if (chain.Count >= 3)
        {
            if (GameManager.Instance.ShallSpawnHurdle)
            {
                var hurdle = Pooler.Instance.GetPooledItem(Random.Range(0,2));
                if (hurdle)
                {
                    hurdle.ActivateHurdle(chain[1]);
                }
            }

            chain.Clear();
        }

        // Coins land on the first tile of an unfinished run, once.
        if (GameManager.Instance.ShallReward && chain.Count == 1)
        {
            var coin = Pooler.Instance.GetPooledCoin();
            if (coin)
            {
                coin.ActivateCoin(chain[0]);
            }
        }

        lastDirection = direction;
    }

    /// <summary>
    /// Tiles not created by GenerateTiles are ignored.
    /// </summary>
    public void Reuse(Tile tile) 
    {
        if (tiles.Contains(tile))
        {
            SetTileOnGrid(tile);
        }
    }

    /// <summary>
    /// Resets are staggered 0.025 s apart, and because each Reset re-enters SetTileOnGrid the tiles
    /// appear one after another, starting from the manager.
    /// </summary>
    public IEnumerator ReuseAll() 
    {
        referenceTile = this.transform;
        referencePositon = this.transform.position;

        startingTile.Expired = false;
        startingTile.transform.position = Vector3.zero;

        foreach (Tile tile in tiles)
        {
            tile.Reset();
            yield return new WaitForSeconds(0.025f);
        }
    }

    List<Tile> GetChainOfTilesFrom(Tile from, int count = 3) 
    {
        if (!tiles.Contains(from))
        {
            return null;
        }

        var index = tiles.IndexOf(from);

        // Returns null when from is not pooled or is the last pooled tile; otherwise the range
        // starts at from.
        if (index == tiles.Count - 1)
        {
            return null;
        }

        var chain = tiles.GetRange(index, count);

        return chain;
    }

    void OnFrameDataDiscarded(List<CustomFrameData> discardedData) 
    {
        print("Discarding tiles");

        StartCoroutine(WaitAndDiscard(discardedData));
    }

    /// <summary>
    /// Each tile expires 0.05 s after the previous one, and expiring calls Reset, which places it
    /// again ahead on the path.
    /// </summary>
    IEnumerator WaitAndDiscard(List<CustomFrameData> discardedData)
    {
        foreach (var data in discardedData)
        {
            print("Discarding " + data.tile.name);
            yield return new WaitForSeconds(0.05f);
            data.tile.Expired = true;
        }
    }

    bool GoodTimeForHurdle(Tile tile)
    {
        // Hurdles are allowed only once DifficultyFactor reaches 0.4.
        if (GameManager.Instance.DifficultyFactor < 0.4f)
        {
            return false;
        }

        return true;
    }

    public void Play() 
    {
        StopAllCoroutines();
        StartCoroutine(ReuseAll());
    }

    /// <summary>
    /// Parks every pooled tile 250 units above origin and returns the starting tile to origin.
    /// </summary>
    void OnRetry() 
    {
        startingTile.Expired = false;
        startingTile.transform.position = Vector3.zero;

        foreach (Tile tile in tiles)
        {
            tile.transform.position = Vector3.up * 250f;
        }
    }

    void ReuseDiscardedTile(Tile tile) 
    {
        tile.Reset();
    }
	

    /// <summary>
    /// Static UI actions and TimeReversal events are hooked here and removed in OnDisable, so a
    /// disabled manager stops reacting to play, retry and discards.
    /// </summary>
    void OnEnable() 
    {
        UIManager.OnPlay += Play;
        UIManager.OnRetry+= OnRetry;

        TimeReversal.Instance.DiscardData += OnFrameDataDiscarded;
        TimeReversal.Instance.DiscardDataNew += ReuseDiscardedTile;
    }

    void OnDisable() 
    {
        UIManager.OnPlay -= Play;
        UIManager.OnRetry-= OnRetry;

        TimeReversal.Instance.DiscardData -= OnFrameDataDiscarded;
        TimeReversal.Instance.DiscardDataNew -= ReuseDiscardedTile;
    }
}
