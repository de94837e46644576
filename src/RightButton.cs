/*
 * Move button that stores itself in the static Instance after base initialization, even when the
 * base call returns early because it already ran.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

class RightButton : MoveButton {

    public static RightButton Instance { get; private set; }

    public override void Initialize(Action<Location> goTolocation, IRatioFixer ratioFixer, IAdjuster adjuster) {
        base.Initialize(goTolocation, ratioFixer, adjuster);
        Instance = this;
    }
}
