/*
 * Flies an object by smoothing a speed toward the vertical axis input. While Space is held, axis
 * input is turned into target angles, and every frame the rotation eases toward them.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;


public class PlaneController : MonoBehaviour
{
    public bool grounded;
    public float speed;
    public float sensitivity;
    public float yaw, pitch, roll, vertical;
    public LayerMask mask;
    float vel;
    public float actualSpeed;

    float ActualSpeed
    {
        get
        {
            return actualSpeed;
        }

        set
        {
            // Any value at or below 0.01, negatives included, snaps to zero.
            actualSpeed = value <= .01f ? 0 : value;
        }       
    }

    void Update()
    {
        grounded = Physics.Raycast(transform.position, transform.up * -1, 6, mask);
        vertical = Input.GetAxis("Vertical") * speed;
        
        // SmoothDamp with a one-second smooth time keeps its velocity in vel between frames, so
        // that field must persist across calls.
        ActualSpeed = Mathf.SmoothDamp(ActualSpeed, vertical, ref vel, 1);

        if (Input.GetKey(KeyCode.Space))
        {
            TakeInput();
        }

        ApplyInput();
    }

    void TakeInput()
    {
        yaw = -80 * CrossPlatformInputManager.GetAxis("Vertical") * sensitivity * (ActualSpeed / speed);
        // Pitch accumulates across frames while yaw and roll are recomputed each time. Roll stays
        // zero while ground on mask lies within six units below.
        pitch += CrossPlatformInputManager.GetAxis("Horizontal") * sensitivity;
        roll = grounded ? 0 : -45 * CrossPlatformInputManager.GetAxis("Horizontal") * sensitivity;
    }

    void ApplyInput()
    {
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(new Vector3(yaw, pitch, roll)), Time.deltaTime * 5);
    }
}
