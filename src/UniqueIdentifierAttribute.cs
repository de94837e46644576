using UnityEngine;

namespace UI
{
    /// <summary>
    /// Marks a string field that holds an object's unique ID (see InteractableObject.ResetID).
    /// </summary>
    public class UniqueIdentifierAttribute : PropertyAttribute
    {
    }
}
