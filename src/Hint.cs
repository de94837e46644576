/*
 * Shows one hint across all locations by mapping each location to a step, with a default step as
 * fallback. While the hint is active, each location change redraws it: the step shows, or, if the
 * step needs an item that is not selected, the inventory pointer marks that item. The pointer's
 * right-item event and the inventory's item-change event then switch between showing and pointing.
 * Deactivating or finishing hides the current step, marks the hint used and raises
 * onDeactivatedEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Hint : MonoBehaviour
{
    [SerializeField]
    List<HintStep> startSteps;
    List<HintStep> allSteps;
    [Space (10)][SerializeField]
    public bool isOptional;
    [SerializeField]
    bool isUsed;
    [SerializeField]
    bool isActive;

    public event EventHandler onDeactivatedEvent = delegate {};
    public event Action onFinish = delegate {};

    Dictionary<Location, HintStep> currentSteps;
    HintStep defaultStep;
    InventoryPointer inventoryPointer;
    ILocationsManager locationsManager;
    IInventory inventory;

    public List<HintStep> StartSteps
    {
        get { return startSteps; }
    }
    public bool IsActive
    {
        get { return isActive; }
    }

    public bool IsUsed
    {
        get { return isUsed; }
        private set { }
    }

    public bool IsOptional
    {
        get { return isOptional; }
        private set { }
    }
    public void Initialize(IAdjuster adjuster, IInventory inventory, ILocationsManager locationsManager, InventoryPointer inventoryPointer, List<HintStep> allSteps, Location[] allLocations, HintStep defaultStep)
    {
        this.defaultStep = defaultStep;
        this.locationsManager = locationsManager;
        this.inventory = inventory;
        this.inventoryPointer = inventoryPointer;
        this.allSteps = allSteps;
        // Every location starts on the default step and the start steps then replace theirs; a
        // repeated location in allLocations makes Add throw.
        this.currentSteps = new Dictionary<Location, HintStep>();

        foreach (Location location in allLocations)
        {
            currentSteps.Add(location, defaultStep);
        }
        foreach (HintStep step in startSteps)
        {
            currentSteps[step.Location] = step;
        }
    }

    /// <summary>
    /// Replaces the step shown for that step's location. While the hint is active the current
    /// location is redrawn, so the new step shows once the player is in its location.
    /// </summary>
    public void SetStep(HintStep step)
    {
        currentSteps[step.Location] = step;
        if (isActive)
        {
            this.OnLocationChangeHandler(locationsManager.CurrentLocation);
        }
    }

    public void OnLocationChangeHandler(Location location)
    {
        // Steps are hidden first so that only the step chosen below stays visible.
        foreach (HintStep step in allSteps)
        {
            step.SetActiveStep(false);
            defaultStep.SetActiveStep(false);
        }
        if (inventoryPointer.IsActive)
        {
            inventoryPointer.SetActive(false);
        }
        // A step that needs an item shows only while that item is selected, and otherwise the
        // pointer marks the item; either way another right-item handler is added on each redraw.
        if (currentSteps[location].requaredItem == null)
        {
            currentSteps[location].SetActiveStep(true);	
        }
        else
        {
            if (inventory.SelectedItem == currentSteps[location].requaredItem)
            {
                currentSteps[location].SetActiveStep(true);	
            }
            else
            {
                inventoryPointer.SetActive(true, currentSteps[location].requaredItem);
            }
            inventoryPointer.onRightItemSelected += OnRightItemSelected;
        }
    }
    /// <summary>
    /// Once the required item is picked, item changes are watched, and the redraw finds the item
    /// selected, so the step shows.
    /// </summary>
    void OnRightItemSelected()
    {
        inventory.itemChangesEvent += OnWrongItemSelected;
        inventoryPointer.onRightItemSelected -= OnRightItemSelected;
        inventoryPointer.SetActive(false);

        OnLocationChangeHandler(locationsManager.CurrentLocation);
    }

    /// <summary>
    /// Any selection other than the current location's required item stops the watch and redraws,
    /// which brings the pointer back.
    /// </summary>
    public void OnWrongItemSelected(Item item)
    {
        if (item != currentSteps[locationsManager.CurrentLocation].requaredItem)
        {
            inventory.itemChangesEvent -= OnWrongItemSelected;
            OnLocationChangeHandler(locationsManager.CurrentLocation);
        }
    }

    /// <summary>
    /// Activation subscribes and draws before it sets isActive. Deactivation hides the step with
    /// the additional effect, marks the hint used so LaunchHint skips it, and raises
    /// onDeactivatedEvent with this hint as sender.
    /// </summary>
    public void SetActiveHint(bool value)
    {
        if (value)
        {
            locationsManager.locationChangesEvent += OnLocationChangeHandler;

            this.OnLocationChangeHandler(locationsManager.CurrentLocation);

            isActive = true;
        }
        else
        {
            locationsManager.locationChangesEvent -= OnLocationChangeHandler;

            currentSteps[locationsManager.CurrentLocation].SetActiveStep(false, true);

            isActive = false;
            isUsed = true;
            inventoryPointer.SetActive(false);

            this.onDeactivatedEvent(this, null);
        }
    }

    public void FinishHint()
    {
        locationsManager.locationChangesEvent -= OnLocationChangeHandler;
        currentSteps[locationsManager.CurrentLocation].SetActiveStep(false, true);
        // Each pass removes at most one subscription of each handler, which clears up to ten
        // repeats left by redraws.
        for (int i = 0; i < 10; i++)
        {
            try
            {
                inventory.itemChangesEvent -= OnWrongItemSelected;
            }
            catch { }
            
            try
            {
                inventoryPointer.onRightItemSelected -= OnRightItemSelected;
            }
            catch { }
        }
        
       
        isActive = false;
        isUsed = true;
        inventoryPointer.SetActive(false);
        // onDeactivatedEvent is raised before onFinish.
        this.onDeactivatedEvent(this, null);
        this.onFinish();
    }
}
