using UnityEngine;
using System.Collections;

// Awake defined init task
public abstract class Initializer : MonoBehaviour
{
    // waiting for a coroutine to finish belongs to doing the init
    // waiting for something else belongs in Update probably
    public abstract IEnumerator Initialize();

}
