/*
 * Requests translators for the listed topics, waits for pending downloads and, if enabled, for
 * external images, then loads the next scene in build order.
 */
using System.Collections;
using UnityEngine;

public class LoadLanguages : MonoBehaviour{
    public string[] topics;
    public bool loadImages = false;

    private IEnumerator Start(){
        foreach(string s in topics){
            Languages.GetTranslator(s);
        }
        
        yield return Languages.WaitForTranslator();
        
        if(loadImages){
            yield return ExternalImages.WaitUntilReady();
        }
        Utils.LoadScene(Application.loadedLevel + 1);
    }
}
