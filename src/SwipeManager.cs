/*
 * Sorts a mouse or touch drag into one of four swipe directions on the frame the primary button is
 * released. Update is empty, so callers must poll a GetSwipeDirection overload every frame; the
 * parameterless one also needs the press frame to record its start point.
 */
using UnityEngine;

public class SwipeManager : MonoBehaviour
{ 
    #region Properties
    public static SwipeManager instance;

    public float deadZone;

    Vector2 startPos, endPos;

    public    Swipe direction;
    #endregion

    private void Awake()
    {
    	instance = this;
    }
	
	void Update ()
    {

    }

#region Var Arg Methods

    /// <summary>
    /// Uses the caller's start point in screen pixels and returns None on any frame that is not a
    /// release.
    /// </summary>
    public Swipe GetSwipeDirection (Vector2 startPoint)
    {
        if (Input.GetMouseButtonUp (0)) {
            endPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);

            Vector2 difference = endPos - startPoint;
            float SwipeMagnitude = difference.magnitude;
            // Drags no longer than deadZone pixels count as taps.
            if (SwipeMagnitude <= deadZone)
                return Swipe.None;

            difference.Normalize ();    //calculating direction

            // Vertical is tested first: a drag of (30, 40) normalizes to (0.6, 0.8) and returns
            // Up.
            if (difference.y > 0.5f)
                return Swipe.Up;
            if (difference.y < -0.5f)
                return Swipe.Down;
            if (difference.x > 0.5f)
                return Swipe.Right;
            // A vector reaching here has |y| at most 0.5, so |x| is at least about 0.87, and with
            // rightward ones already taken this returns Left.
            if (difference.x < 0.5f)
                return Swipe.Left;
        }
        return Swipe.None;
    }

    public Swipe GetSwipeDirection ()
    {
        if (Input.GetMouseButtonDown (0))
            startPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
        if (Input.GetMouseButtonUp (0)) {
            endPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);

            Vector2 difference = endPos - startPos;
            float SwipeMagnitude = difference.magnitude;
            if (SwipeMagnitude <= deadZone)
                return Swipe.None;
            difference.Normalize ();    //calculating direction
            if (difference.y > 0.5f)
                return Swipe.Up;
            if (difference.y < -0.5f)
                return Swipe.Down;
            if (difference.x > 0.5f)
                return Swipe.Right;
            if (difference.x < 0.5f)
                return Swipe.Left;
        }
        return Swipe.None;
    }

#endregion
}
