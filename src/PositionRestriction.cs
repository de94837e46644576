/*
 * Keeps the object's local x within from..to each frame by snapping it to a border position stored
 * at Start.
 */
using System;
using UnityEngine;

public class PositionRestriction : MonoBehaviour {

    public float from;
    public float to;

    Vector3 leftBorder;
    Vector3 rightBorder;

	void Start () {
        updateEvent += RestrictionHandler;
        // The borders keep the y and z captured at Start, so a clamp also resets y and z; for
        // example, with from -2, an x of -5 becomes (-2, y0, z0).
        leftBorder = new Vector3(from, transform.localPosition.y, transform.localPosition.z);
        rightBorder = new Vector3(to, transform.localPosition.y, transform.localPosition.z);
    }

    private void RestrictionHandler(object sender, EventArgs e) {
        if (transform.localPosition.x < from) {
            transform.localPosition = leftBorder;
        }

        if (transform.localPosition.x > to) {
            transform.localPosition = rightBorder;
        }
    }

    private void Update () {
        updateEvent(this, null);
    }

    private event EventHandler updateEvent = (a, b) => {};

}
