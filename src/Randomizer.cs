/*
 * Bends a uniform draw: with powerOf 2, 0.5 maps to a quarter of the range.
 */
using UnityEngine;

public class Randomizer
{
    public static float GetBiasedRandomNumber(float min, float max, float powerOf)
    {
        return min + (max - min) * Mathf.Pow(Random.value, powerOf);
    }
}
