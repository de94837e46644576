/*
 * A slot shown as a sprite that moves through the digits 0 to 9 on each press and is compared with
 * a serialized correct state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PuzzleStateSlotDigit : PuzzleStateSlot
{
    [SerializeField] private int correctState;
    [SerializeField] private List<string> spriteStateNames;
    [SerializeField] private UIAtlas statesAtlas;
    [SerializeField] private List<int> states;

    private InteractableObject thisIO;
    private Dictionary<int, string> binds;

    private int currentState;

    public override bool IsStateCorrect()
    {
        if(currentState == correctState)
        {
            return true;
        }

        return false;
    }

    public override void Initialize()
    {
        thisIO = GetComponent<InteractableObject>();

        binds = new Dictionary<int, string>();

        // Pairs states with spriteStateNames by index, so spriteStateNames needs at least as many
        // entries as states, and a repeated state makes Add throw.
        for (int i = 0; i < states.Count; i++)
        {
            binds.Add(states[i], spriteStateNames[i]);
        }
    }

    public override void OnPressed()
    {
        currentState++;
        // Wraps after 9, so a slot showing 9 goes to 0. The lookup below needs binds to hold every
        // value from 0 to 9, or the indexer throws.
        currentState %= 10;

        UISprite sprite = GetComponent<UISprite>();
        sprite.spriteName = binds[currentState];

        // The base is raised last, so listeners that check the solution see the new state and
        // sprite.
        base.OnPressed();
    }

    void Update ()
    {
    }
}
