/*
 * Owns the hint list and the shared steps. Initialize wires the inventory pointer, every hint and
 * every step once, and LaunchHint activates the first unused hint. When a non-optional hint
 * deactivates, it and every hint ahead of it leave the list. Editor context menus gather hints and
 * steps from children, build steps from the scene's interactable objects, and strip 2D colliders.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using System;

public class HintsManager : MonoBehaviour
{
    [SerializeField]
    List<Hint> hints;
    [SerializeField]
    List<HintStep> allSteps;
    [Space(10), SerializeField]
    InventoryPointer inventoryPointer;
    [Space(10)]
    public HintStep backButton;
    public bool autoGathering;
    private event EventHandler updateEvent = delegate
    {
    };
    public bool isActive;
    public event Action hintLaunched = delegate
    {
    };
    public event Action onHintFinished = delegate
    {
    };
    bool isInitialiazed = false;
    IInventory inventory;
    ILocationsManager locationsManager;
    [SerializeField]
    GameObject stepPrefab;

    public List<Hint> Hints
    {
        get { return hints; }
    }
    public List<HintStep> AllSteps
    {
        get { return allSteps; }
    }
    public InventoryPointer InventoryPointer
    {
        get { return inventoryPointer; }
    }
    public static HintsManager Instance
    {
        get;

        private set;
    }
    public bool IsActive
    {
        get { return isActive; }
    }
    public void Initialize(IAdjuster adjuster, IRatioFixer ratioFixer, IInventory inventory, ILocationsManager locationsManager, ILogger logger, Location[] allLocations)
    {
        if (isInitialiazed)
        {
            return;
        }
        this.inventory = inventory;
        this.locationsManager = locationsManager;

        // Gathering replaces the inspector lists before anything is initialized.
        if (autoGathering == true)
        {
            this.GatherAll();
        }
        // The pointer is set up before the hints, which receive it, and backButton serves as each
        // hint's default step.
        inventoryPointer.Initialize(inventory, ratioFixer, adjuster, logger);
        foreach (Hint hint in hints)
        {
            hint.Initialize(adjuster, inventory, locationsManager, inventoryPointer, allSteps, allLocations, backButton);
            // Only non-optional hints are dropped from the list when they deactivate.
            if (!hint.IsOptional)
                
            {
                hint.onDeactivatedEvent += OnFinishHintHandler;
            }
        }

        // Steps are initialized after the hints; HintStep.Initialize returns early on a repeat
        // call.
        foreach (HintStep step in allSteps)
        {
            step.Initialize(adjuster, inventory, ratioFixer);
        }
        isInitialiazed = true;
    }

    void OnFinishHintHandler(object sender, EventArgs e)
    {
        // Drops every hint ahead of the sender, then the sender itself: with [A, B, C] and B
        // deactivating, A and B go and [C] remains. A sender that is not in the list changes
        // nothing.
        if (hints.Contains((Hint)sender))
        {
            while(((Hint)sender) != hints[0])
            {
                hints.RemoveAt(0);
            }
            hints.Remove((Hint)sender);
            onHintFinished();
            inventoryPointer.UnSubscribe();
        }
    }

    public void LaunchHint()
    {
        // Takes the first unused hint in list order. If every hint is used, nothing is launched.
        Hint hint = hints.Find(h => h.IsUsed == false);
        if (hint == null)
        {
            return;
        }
        hint.SetActiveHint(true);
        isActive = true;
        // This handler is added on each launch and only clears isActive.
        hint.onDeactivatedEvent += OnCurrentHintDeactivated;
        hintLaunched();
    }
    void OnCurrentHintDeactivated(object sender, EventArgs e)
    {
        isActive = false;
    }
    [ContextMenu("GatherAll")]
    public void GatherAll()
    {
        // Hints and steps come from active children in hierarchy order, and the step list is then
        // reversed.
        this.hints = new List<Hint>(GetComponentsInChildren<Hint>());
        this.allSteps = new List<HintStep>(GetComponentsInChildren<HintStep>());
        allSteps.Reverse();
    }
    [ContextMenu("GenerateSteps")]
    public void GenerateSteps()
    {
        // Includes inactive locations and objects. Each location gets a child named after it, with
        // one prefab step per interactable object that carries that location and its required
        // item.
        Location[] locations = GameObject.FindGameObjectWithTag("LocationsManager").GetComponentsInChildren<Location>(true);
        foreach(Location location in locations)
        {
            GameObject loc = NGUITools.AddChild(this.gameObject);
            loc.name = location.name;
            foreach(InteractableObject obj in location.GetComponentsInChildren<InteractableObject>(true))
            {
                GameObject step = NGUITools.AddChild(loc, stepPrefab);
                step.name = obj.name;
                step.GetComponent<HintStep>().Location = location;
                step.GetComponent<HintStep>().requaredItem = obj.RequaredItem;
            }
        }
        
    }
    [ContextMenu("Remove 2Dcolliders in all childs")]
    public void Remove2Dcolliders()
    {
        // DestroyImmediate removes the colliders at once, which is what works outside play mode.
        foreach (Collider2D col in this.GetComponentsInChildren<Collider2D>())
        {
            DestroyImmediate(col);
        }
    }
}
