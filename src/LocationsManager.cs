/*
 * Owns a level's rooms and interactable objects: it gathers and initializes them once, switches
 * the visible room, raises events when the room changes, and saves or restores object state as
 * byte arrays keyed by object ID. Initialize must run before GoToLocation or the state calls.
 * currentLocation must already be set, from the inspector or through SetCurrentLocation, before
 * the first GoToLocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocationsManager : MonoBehaviour, ILocationsManager
{
    public event Action<Location> locationChangesEvent = (a) => { };
    public event Action onLocationSwitching = () => { };

    [SerializeField]
    private Location currentLocation;
    [SerializeField]
    private List<Location> locations;
    [SerializeField]
    private List<InteractableObject> interactableObjects;

    [Space(10f)]
    public bool autoGathering = true;

    [Space(10f)]
    [SerializeField]
    private uint levelNumber;

    private bool isInitialiazed;

    private ILogger logger;

    public static LocationsManager Instance { get; private set; }
    public Location CurrentLocation { get { return currentLocation; } }
    public List<Location> Locations { get { return locations; } }
    public List<InteractableObject> InteractableObjects { get { return interactableObjects; } }
    public uint LevelNumber { get { return levelNumber; } }

    public event Action<uint> levelCompleted;

    public void Initialize(Func<Item> getSelectedItem, IRatioFixer rationFixer, IAdjuster adjuster, ILogger logger)
    {
        // Repeated calls return at once, so handlers are not subscribed a second time.
        if (isInitialiazed)
            return;
        this.logger = logger;
        // With autoGathering, the serialized lists are replaced by every matching child, inactive
        // ones included.
        if (autoGathering)
        {
            GatherInteractableObjects();
            GatherLocationsInChildrens();
        }
        foreach (var l in locations)
        {
            l.Initialize();
            l.goToLocationEvent += GoToLocationHandler;
            l.gameObject.SetActive(false);
        }
        // Every room starts hidden except the first in the list, so the list must not be empty.
        locations[0].gameObject.SetActive(true);
        Instance = this;
        foreach (var i in interactableObjects)
        {
            i.Initialize(getSelectedItem, rationFixer, adjuster, logger);
        }
        isInitialiazed = true;
    }

    public void SetCurrentLocation(Location location)
    {
        currentLocation = location;
        locationChangesEvent(location);
    }

    public void GoToLocation(Location destination)
    {
        currentLocation.SetActiveLocation(false);
        currentLocation = destination;
        // The destination object is activated before SetActiveLocation so that its tweens run and
        // its child widgets are found.
        destination.gameObject.SetActive(true);
        destination.SetActiveLocation(true);
        locationChangesEvent(currentLocation);
        onLocationSwitching();
    }

    private void GoToLocationHandler(Location currentLocation, Location destinationLocation)
    {
        // Unlike GoToLocation, this leaves currentLocation unchanged, does not activate the
        // destination object and does not raise onLocationSwitching.
        currentLocation.SetActiveLocation(false);
        destinationLocation.SetActiveLocation(true);
        locationChangesEvent(destinationLocation);
    }

    public Dictionary<string, byte[]> GetState()
    {
        Dictionary<string, byte[]> states = new Dictionary<string, byte[]>();

        // Only objects whose state bytes differ from their default are saved; Dictionary.Add
        // throws if two of them share an ID.
        List<InteractableObject> objectsToSave = interactableObjects.FindAll(x => !x.DefaultState.SequenceEqual(x.GetState()));

        foreach (InteractableObject io in objectsToSave)
        {
            states.Add(io.ID, io.GetState());
        }
        return states;
    }

    public void SetState(Dictionary<string, byte[]> states)
    {
        foreach (KeyValuePair<string, byte[]> state in states)
        {
            try
            {
                // A key with no matching object makes Find return null; that exception, like any
                // other, is logged, and the loop moves on to the next key.
                interactableObjects.Find(io => io.ID == state.Key).SetState(state.Value);
            }
            catch (Exception)
            {
                Debug.Log("Found key duplicate : " + state.Key);
            }
        }
    }

    public void CompleteLevel()
    {
        levelCompleted(levelNumber);
    }

    public Location[] AllLocations { get { return GetComponentsInChildren<Location>(true); } }

    [ContextMenu("FindSame")]
    public void FindSame()
    {
        foreach (var io in interactableObjects)
        {
            // A group of n objects sharing an ID is logged once per member, so two duplicates
            // print four names.
            var sameObjects = interactableObjects.FindAll(x => io.ID == x.ID);
            if (sameObjects.Count > 1)
            {
                foreach (var same in sameObjects)
                {
                    Debug.Log(same.name);
                }
            }
        }
    }

    [ContextMenu("GatherLocationsInChildrens")]
    public void GatherLocationsInChildrens()
    {
        locations.Clear();
        foreach(Location l in GetComponentsInChildren<Location>(true))
        {
            locations.Add(l);
        }
    }

    [ContextMenu("GatherInteractableObjectsInChildrens")]
    public void GatherInteractableObjects()
    {
        interactableObjects.Clear();
        foreach(InteractableObject io in GetComponentsInChildren<InteractableObject>(true))
        {
            interactableObjects.Add(io);
        }
    }
}
