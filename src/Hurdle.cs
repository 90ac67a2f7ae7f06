using UnityEngine;

/// <summary>
/// Base of the pooled obstacles; id is the pool that Pooler keeps the hurdle in.
/// </summary>
public abstract class Hurdle : MonoBehaviour
{
    public int id;

    public abstract void ActivateHurdle(Tile target);

    public void ResetForReuse()
    {
        StopAllCoroutines();
        transform.position = Vector3.up * 50;
    }

    /// <summary>
    /// Called by the tile that this hurdle knocked down.
    /// </summary>
    public void OnImpact()
    {
        Pooler.Instance.ReturnTheUsedItem(id, this);
    }
}
