/*
 * Move button that stores itself in the static Instance after base initialization, even when the
 * base call returns early.
 */
using System;

internal class LeftButton : MoveButton {

    public static LeftButton Instance { get; private set; }

    public override void Initialize(Action<Location> goTolocation, IRatioFixer ratioFixer, IAdjuster adjuster) {
        base.Initialize(goTolocation, ratioFixer, adjuster);
        Instance = this;
    }
}
