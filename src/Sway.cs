/*
 * Bobs a child model up and down at its parent's x and z. With autoTurn, it also eases its yaw to
 * 180 or 90 degrees by TurnFactor's sign, rolled by rollAngle.
 */
using UnityEngine;

public class Sway : MonoBehaviour
{
    public bool autoSway, autoTurn;
    public float rollAngle;

    [SerializeField]
    float speed, height, heightOffest;
    float factor;



    public float TurnFactor
    {
        get
        {
            return factor;
        }

        set
        {
            factor = value;
        }
    }

    void Update()
    {
        if (autoSway)
        {
            DoTheSway();
        }

        if (autoTurn)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(0, TurnFactor >= 0 ? 180 : 90, rollAngle)), Time.deltaTime * speed * 2);

        }
    }

    public void DoTheSway()
    {
        // y is set in world space, not relative to the parent: height 0.2 with offset 1 keeps it
        // between 0.8 and 1.2.
        var newPosition = new Vector3(transform.parent.position.x, Mathf.Sin(Time.time * speed * 1.5f) * height + heightOffest, transform.parent.position.z);
        transform.position = newPosition;
    }
}
