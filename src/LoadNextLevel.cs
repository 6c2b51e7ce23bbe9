/*
 * Loads the next scene in build order as soon as it starts.
 */
using UnityEngine;

public class LoadNextLevel : MonoBehaviour{
    private void Start(){
        Utils.LoadScene(Application.loadedLevel + 1);
    }
}
