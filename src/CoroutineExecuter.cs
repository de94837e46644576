using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that are not MonoBehaviours or may be switched off meanwhile.
/// </summary>
public class CoroutineExecuter : MonoBehaviour
{
    public void Execute(IEnumerator routine)
    {
        StartCoroutine(routine);
    }
}
