/*
 * Does nothing at runtime, since Start and Update are empty.
 */
using UnityEngine;

public class SortingLayerExposed : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
