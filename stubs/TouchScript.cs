// Stand-in for TouchScript's tap gesture (TouchScript.Gestures.TapGesture): the engine stand-in's
// EngineLoop.Tap raises Tapped on an object's Nth gesture.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class TapGesture : MonoBehaviour
    {
        public event EventHandler<EventArgs> Tapped = delegate { };

        internal void Raise()
        {
            Tapped(this, EventArgs.Empty);
        }
    }
}
