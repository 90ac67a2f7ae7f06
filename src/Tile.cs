/*
 * Drives one path tile through its life. Pop raises it from 5 units below and scales it in over
 * half a second. Leaving the Faller trigger records it with TimeReversal and sinks it, and hitting
 * a Hurdle sinks it and then passes it through Reset back to TileManager.Reuse. Reverse eases it
 * back to a recorded local position and then clears Expired.
 */
using System.Collections;
using UnityEngine;
using cakeslice;

[SelectionBase]
public class Tile : MonoBehaviour 
{
	public bool isInitial;
	public bool isPlaced;

	public Vector3 direction;
	public Vector3 viewPortPoint;

	bool expired;
	public bool Expired 
	{
		get 
		{
			return expired;
		}
		
		set 
		{
			expired = value;

			// Expiring a tile recycles it at once through Reset; clearing the flag only stops
			// coroutines on the initial tile.
			if (expired)
			{
				Reset();
			}
			else if (isInitial)
			{
				StopAllCoroutines();
			}
		}
	}

	void OnCollisionEnter(Collision other) 
	{
		if (other.gameObject.CompareTag("Hurdle"))
		{
			FallDown(true);
			other.gameObject.GetComponentInParent<Hurdle>().OnImpact();
		}
	}

	void OnTriggerExit(Collider other) 
	{
		if (other.gameObject.CompareTag("Faller") && !GameManager.Instance.IsReversing)
		{
			if (!isInitial)
			{
				// The stored player position is the tile's world position lifted to the faller's
				// current height.
				var data = new CustomFrameData(this, transform.localPosition, transform.position + Vector3.up * other.transform.position.y);
				TimeReversal.Instance.Record(data);
			}

			if (isInitial || GameManager.Instance.godMode)
			{
				return;
			}

			FallDown(false);
		}
	}

	public void Pop(Vector3 position, Vector3 scale)
	{
		transform.localScale = Vector3.zero;
		transform.position = position + Vector3.down * 5f;

		// Tiles running left are turned 270 degrees about y, and forward ones keep zero rotation.
		var angle = direction == Vector3.left ? 270f : 0f;
		transform.rotation = Quaternion.Euler(Vector3.up * angle);

		StartCoroutine(PopOverTime(position, scale));
	}

	public void Reverse(Vector3 finalPosition) 
	{
		StopAllCoroutines();
		StartCoroutine(ReverseOverTime(finalPosition));
	}

	public void Reset()
	{
		StopAllCoroutines();

		transform.localScale = Vector3.one;
		transform.position = Vector3.down * 2f;

		TileManager.instance.Reuse(this);
	}

	IEnumerator PopOverTime(Vector3 position, Vector3 scale) 
	{
		var limit = 0.5f;
		var elapsed = 0f;

		while (elapsed <= limit)
		{
			elapsed += Time.deltaTime;

			// Lerping from the current value with a growing fraction closes in fast and lands
			// exactly on the target once elapsed passes limit.
			this.transform.position = Vector3.Lerp(transform.position, position, elapsed/limit);
			this.transform.localScale = Vector3.Lerp(transform.localScale, scale, elapsed/limit);

			yield return null;
		}

		isPlaced = true;
	}

	IEnumerator ReverseOverTime(Vector3 finalPosition) 
	{
		var limit = 5f;
		var elapsed = 0f;

		while (elapsed <= limit) 
		{
			elapsed += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(transform.localPosition, finalPosition, elapsed/limit);
			yield return null;
		}

		Expired = false;
	}

	public void FallDown(bool reset) 
	{
		StopAllCoroutines();
		StartCoroutine(FallDownOverTime(reset));
	}

	IEnumerator FallDownOverTime(bool reset) 
	{
		// A 0.025 s delay, then the tile sinks about 14 units over two seconds.
		yield return new WaitForSeconds(0.025f);

		var limit = 2f;
		var elapsedTime = 0f;

		while (elapsedTime <= limit) 
		{
			elapsedTime += Time.deltaTime;
			transform.Translate(Vector3.down * 7f * Time.deltaTime);
			yield return null;
		}

		// A sink started by leaving the faller passes false, so that tile is left sunk rather than
		// recycled here.
		if (!isInitial && reset)
		{
			Reset();
		}
	}
}

public struct TileData 
{
	public Vector3 Scale {get; set;}
	public Vector3 Position {get; set;}
	public Transform ReferencePoint {get; set;}
}
