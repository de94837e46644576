/*
 * Lets others follow location changes and level completion, and read the current location.
 */
using System;

public interface ILocationsManager
{
    event Action<Location> locationChangesEvent;
    event Action<uint> levelCompleted;

    Location CurrentLocation { get; }
}
