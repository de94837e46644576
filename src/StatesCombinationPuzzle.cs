/*
 * A puzzle that is solved by setting every slot to its correct state. Initialize prepares each
 * slot and subscribes to its presses. Every press then checks all slots and invokes onSolved once
 * they all report correct.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using System.Collections.Generic;

public class StatesCombinationPuzzle : BasePuzzle
{
    [SerializeField] protected List<PuzzleStateSlot> slots;

    public override void SetActivePuzzle(bool value)
    {
        // Covers colliders on this object and its active children, including the slots' own
        // colliders.
        foreach (Collider2D collider2D in GetComponentsInChildren<Collider2D>())
        {
            collider2D.enabled = value;
        }
    }

    public override void Initialize()
    {
        foreach (PuzzleStateSlot slot in slots)
        {
            slot.Initialize();
            slot.onPressed += SolvingChecking;
        }
    }

    void Start()
    {
        Initialize();
    }

    void SolvingChecking(object sender, EventArgs e)
    {
        foreach(PuzzleStateSlot slot in slots)
        {
            // Stops at the first slot that is not correct; an empty slots list counts as solved.
            if(!slot.IsStateCorrect())
            {
                return;
            }
        }

        onSolved.Invoke();
    }

    void Update()
    {
    }
}
