/*
 * A slot that shows its digit as label text. In Start it hooks itself to the interactable object's
 * no-item action, so presses reach OnPressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleStateSlotLabel : PuzzleStateSlot
{
    [SerializeField] private UILabel label;
    public int currentState;
    /// <summary>
    /// Target value that currentState is compared with in IsStateCorrect.
    /// </summary>
    public int currectState;

    [SerializeField] private InteractableObject thisIO;

    private void Start()
    {
        label.text = currentState.ToString();

        thisIO.actionsWithoutItem.AddListener(() => { OnPressed(); });
    }

    public override void Initialize()
    {
        
    }

    public override bool IsStateCorrect()
    {
        return currentState == currectState ? true : false;
    }

    public override void OnPressed()
    {
        currentState++;
        // Keeps the value in 0 to 9: 9 becomes 0, and a starting value of 15 becomes 6 after one
        // press.
        currentState %= 10;

        label.text = currentState.ToString();

        base.OnPressed();
    }

    public override void Adjust(Vector2 size)
    {
        IAdjuster adjuster = new Adjuster();

        adjuster.Adjust(label, size);
        adjuster.Adjust(label.transform, size);
    }
}
