/*
 * Spins the object about the vertical axis and bobs it on a sine wave above the position captured
 * in Awake, every frame.
 */
using UnityEngine;

public class Swayer : MonoBehaviour
{
    [SerializeField] float speed, height, offset, rotationPerFrame;
    [HideInInspector] public Vector3 startingPosition;

    private void Awake()
    {
        startingPosition = transform.position;
    }

    private void Update() 
    {
        Sway();
    }

    private void Sway() 
    {
        this.transform.rotation *= Quaternion.Euler(Vector3.up * rotationPerFrame * Time.deltaTime);
        // Height swings between offset minus height and offset plus height.
        this.transform.position = startingPosition + Vector3.up * (Mathf.Sin(Time.time * speed) * height + offset);
    }
}
