/*
 * Clears the fader and polls the next level's stream progress each frame until it is fully
 * streamed, then fades out over half a second and loads that level. Meanwhile OnGUI draws the
 * background, the bar and a filler sized by the progress.
 */
using System.Collections;
using UnityEngine;

public class LoadNextLevelProgressBar : MonoBehaviour {
    public string backgroundElement;
    public string bar;
    public string filler;
    public Texture2D fillerImage;
    
    private int level{ get{ return Application.loadedLevel + 1; } }
    private float progress{ get{ return Application.GetStreamProgressForLevel(level); } }
    
    private IEnumerator Start(){
        Fader.Clear();
        while(progress < 1f){
            yield return null;
        }
        yield return Fader.FadeOut(0.5f);
        Utils.LoadScene(level);
    }
    private void OnGUI(){
        Master2D.Image(backgroundElement);
        Master2D.Image(bar);
        Utils.SimpleStatBar(Master2D.Rectangle(filler), fillerImage, progress, DrainDirection.left);
    }
}
