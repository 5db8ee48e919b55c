/*
 * Lets code without its own MonoBehaviour run a coroutine, via Execute on the instance that most
 * recently ran Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartCoroutineManager : MonoBehaviour
{
    public static StartCoroutineManager Instance;
    public StartCoroutineManager() { }
    public void Awake()
    {
        // Set only in Awake, so Instance is null until a component has awakened.
        Instance = this;
    }

    public void Execute(IEnumerator enumerator)
    {
        StartCoroutine(enumerator);
    }
}
