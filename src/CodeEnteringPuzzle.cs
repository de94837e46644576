/*
 * Code-entry puzzle: each EnterSymbol call appends a symbol to the entered code and shows it on
 * the label. A full match invokes onSolved, and a wrong code of full length triggers a reset. A
 * reset locks the buttons' colliders, clears the code and replays the onReset tween. When that
 * tween finishes, the buttons are re-enabled and the label is redrawn from the now empty code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CodeEnteringPuzzle : BasePuzzle {
    public string correctCode;

    public UILabel label;
    public TweenAlpha onReset;
    public List<InteractableObject> buttons;
    private string currentCode = string.Empty;

    private void Start() {
        onReset.onFinished.Add(
            new EventDelegate(() => {
                buttons.ForEach(io => io.SetActiveCollider(true));
            })
        );

        onReset.onFinished.Add(
            new EventDelegate(() => {
                buttons.ForEach(io => label.text = currentCode);
            })
        );
    }

    public void EnterSymbol(string symbol) {
        currentCode += symbol;
        label.text = currentCode;

        // Example with correctCode "123": "12" waits for more input, "123" solves the puzzle, and
        // "124" has the full length and resets.
        if (currentCode == correctCode) {
            onSolved.Invoke();
        } else if (currentCode.Length == correctCode.Length) {
            ResetPuzzle();
        }
    }

    private void ResetPuzzle() {
        // The "Wrong" text appears one second after the reset starts, through a coroutine run on
        // this component.
        StartCoroutine(
            ActionWithTimeDelay(
                () => {
                    label.text = "Wrong";
                },
                delay: 1f
            )
        );

        SetActivePuzzle(false);

        buttons.ForEach(io => io.SetActiveCollider(false));

        currentCode = string.Empty;
        onReset.ResetToBeginning();
        onReset.PlayForward();
    }

    private IEnumerator ActionWithTimeDelay(Action action, float delay) {
        yield return new WaitForSeconds(delay);
        action();
    }

    public override void SetActivePuzzle(bool value) {
        if(!value) {
            buttons.ForEach(io => io.SetActiveCollider(false));
        }
    }
}
