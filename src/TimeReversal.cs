/*
 * Keeps the latest tile crossings as CustomFrameData, at most five, and can replay them backwards.
 * Record drops the oldest entry once five are held and raises DiscardDataNew with its tile. Play
 * reverses the list and sends every tile back to its recorded local position. After 0.4 s it walks
 * the player through the recorded positions, raising ReversalStarted and ReversalCompleted around
 * the walk, and then clears the list.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TimeReversal : MonoBehaviour
{
	static TimeReversal instance;

	public static TimeReversal Instance 
	{
		get 
		{
			if (!instance)
			{
				instance = FindObjectOfType<TimeReversal>();
			}

			return instance;
		}
	}

	// Fields

	public bool allowReverse;
	public bool isPlaying;

	[SerializeField] Transform player;
	[SerializeField] ParticleSystem reversalEffect;
	/// <summary>
	/// Once Play has reversed the list, this reads the tile direction of the second-oldest record.
	/// </summary>
	[SerializeField] Vector3 Direction { get { return dataset[dataset.Count - 2].tile.direction; } }

    [SerializeField] List<CustomFrameData> dataset;

    public event Action<List<CustomFrameData>> DiscardData;
    public event Action<Tile> DiscardDataNew;

	public event Action ReversalStarted;
	public event Action<Vector3> ReversalCompleted;

    /// <summary>
    /// At least two records are needed before a reversal counts as possible.
    /// </summary>
    public bool ReversalPossible { get { return dataset.Count > 1; } }

	WarpSpeed effectController;

    void Awake()
    {
        dataset = new List<CustomFrameData>();
    }

    public void Reset() 
    {
        dataset.Clear();
    }

	#region Record

	public void Record (CustomFrameData data)
	{
		if (dataset.Count >= 5)
		{
			Discard();
		}

		dataset.Add(data);
    }

	public void Play ()
	{
		if (dataset.Count <= 0) return;

		dataset.Reverse();

		foreach (CustomFrameData t in dataset)
			t.tile.Reverse(t.tilePosition);

		isPlaying = true;

        StartCoroutine(PlayOverTime());
	}

	void Discard()
	{
		var tile = dataset[0].tile;

		dataset.RemoveAt(0);

		if (DiscardDataNew != null)
		{
			DiscardDataNew(tile);
		}
    }
	#endregion

	IEnumerator PlayOverTime()
	{
        var count = 0;
        var limit = 10f;
		var elapsedTime = 0f;

        // The ten-unit budget is split across the records: five records give 2.0 each. Since
        // elapsed time grows at five times real speed, each record lasts about 0.4 s.
        var smoothedLimit = (float)Math.Round(limit / dataset.Count, 2);

		var sway = player.GetComponentInChildren<Sway>();

        yield return new WaitForSeconds(0.4f);

		if (ReversalStarted != null)
		{
			ReversalStarted();
		}

		foreach (CustomFrameData data in dataset)
		{
            count++;

			var direction = data.tile.direction;
			// Forward tiles turn the sway one way and left tiles the other, and the last record
			// leaves it unchanged.
			var turnFactor = direction == Vector3.forward ? 1 : -1;

            while (elapsedTime <= smoothedLimit)
            {
                elapsedTime += Time.deltaTime * 5f;
                player.position = Vector3.Lerp(player.position, data.playerPosition, elapsedTime / limit);

                if (count < dataset.Count)
                {
                    sway.TurnFactor = turnFactor;
                }
                yield return null;
            }

			elapsedTime = 0f;
		}

		isPlaying = false;

        if (ReversalCompleted != null)
        {
            ReversalCompleted(Direction);
        }

		count = 0;
		dataset.Clear();
	}
}

[Serializable]
public class CustomFrameData
{
	public Tile tile;

	public Vector3 tilePosition;
	public Vector3 playerPosition;

	public CustomFrameData(Tile tile, Vector3 tilePosition, Vector3 playerPosition)
	{
		this.tile = tile;
		this.tilePosition = tilePosition;
		this.playerPosition = playerPosition;
	}
}
