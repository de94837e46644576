/*
 * Abstract base for puzzle components. Subclasses define SetActivePuzzle, may override Adjust for
 * sizing, and invoke onSolved when solved. EnablePuzzle and DisablePuzzle raise their matching
 * events, which start with empty handlers so they can be raised without a null check.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class BasePuzzle : MonoBehaviour {
    /// <summary>
    /// Use this method to inactive puzzle (collider is included)
    /// </summary>
    /// <param name="value">If true - enable puzzle, false - puzzle is disabled</param>
    public abstract void SetActivePuzzle(bool value);

    /// <summary>
    /// The body runs once and later calls return early; overrides that call the base share this
    /// guard.
    /// </summary>
    public virtual void Initialize() {
        if (isInitialized) {
            return;
        }

        isInitialized = true;
    }

    public virtual void EnablePuzzle() {
        onEnablePuzzleEvent();
    }

    public virtual void DisablePuzzle() {
        onDisablePuzzleEvent();
    }

    /// <summary>
    /// The true argument includes inactive children, so colliders under hidden objects are switched
    /// off too.
    /// </summary>
    public void DeactivateCollidersInChildren(GameObject parent) {
        Collider2D[] colliders = parent.GetComponentsInChildren<Collider2D>(true);

        foreach(Collider2D coll in colliders) {
            coll.enabled = false;
        }
    }

    public virtual void Adjust(Vector2 size) { }
    private bool isInitialized;

    public Button.ButtonClickedEvent onSolved;
    public event Action onEnablePuzzleEvent = () => { };
    public event Action onDisablePuzzleEvent = () => { };
}
