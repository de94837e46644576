/*
 * Keeps a label showing a random entry from digits and replaces it after a random delay between
 * the two durations, with no end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomCounter : MonoBehaviour
{
    public UILabel label;
    public int[] digits;
    public float durationMin;
    public float durationMax;

    // Use this for initialization
	void Start ()
    {
        // Swaps the bounds when they were entered the wrong way round, so the smaller value is
        // passed as the minimum.
        if(durationMin > durationMax)
        {
            float temp = durationMin;
            durationMin = durationMax;
            durationMax = temp;
        }

        StartCoroutine(RandomCounting(durationMin, durationMax));
    }
	
	IEnumerator RandomCounting(float durationMin, float durationMax)
    {
        while (true)
        {
            // The int overload of Random.Range excludes its maximum, so any index from 0 to
            // digits.Length - 1 can be picked.
            label.text = digits[Random.Range(0, digits.Length)].ToString();

            yield return new WaitForSeconds(Random.Range(durationMin, durationMax));
        }
    }
}
