/*
 * Menu screen that waits for translations, fades in music, shows a logo on the first visit only,
 * then draws a portrait, title and choose button for each configured character. Choosing stores
 * the selection in a static field and loads interface_main. The coroutine in Start drives the
 * fades through logoAlpha, which OnGUI applies as the GUI alpha.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterSelectionScreen : MonoBehaviour
{
    public enum Character
    {
        hal,
        kilowog,
    }

    [Serializable]
    public class CharSelect
    {
        public Texture2D portrait;
        public string element;
        public string button;
        public string title;
        public string titleTextID;
        public Character selects;
    }

    public Texture2D background;
    public Texture2D logo;
    public CharSelect[] chars;
    public GUIStyle buttonStyle;
    public GUIStyle titleStyle;
    public GUIText title;
    /// <summary>
    /// Static, so the choice survives the scene load; it defaults to kilowog.
    /// </summary>
    public static Character current = Character.kilowog;
    /// <summary>
    /// Any value other than interface_main is handed to StartLevelLoader on choosing, while
    /// interface_main is still what gets loaded.
    /// </summary>
    public static string nextScene = "interface_main";

    /// <summary>
    /// Static, so the logo sequence plays only on the first visit during a run of the game.
    /// </summary>
    private static bool firstTime = true;

    private Translator trans;
    private bool loading;
    
    private float logoAlpha;

    private IEnumerator Start()
    {
        title.material.color = new Color(1,1,1,0);

        // OnGUI stays off until the translator is ready, because it calls trans.Translate.
        enabled = false;
        trans = Languages.GetTranslator();
        yield return Languages.WaitForTranslator();
        
        MenuMusic bgm = Hierarchy.GetComponentWithTag<MenuMusic>("Music");
        bgm.FadeInMusic(1.0f,1.0f);
        enabled = true;
        
        yield return null;
        var timer = new Timer(2.0f);
        // The logo fades in over 2 s, holds for 1 s and fades out over 0.5 s; clearing firstTime
        // then switches OnGUI to the character panels.
        if(firstTime)
        {
            while(timer)
            {
                logoAlpha = timer.progress;
                yield return null;
            }
            yield return new WaitForSeconds(1.0f);
            timer = new Timer(0.5f);
            while(timer)
            {
                logoAlpha = 1.0f - timer.progress;
                yield return null;
            }
            firstTime = false;
        }
        
        // logoAlpha is reused here to fade in the panels together with the title over 0.5 s.
        timer = new Timer(0.5f);
        while(timer)
        {
            logoAlpha = timer.progress;
            title.material.color = new Color(1,1,1,timer.progress);
            yield return null;
        }
    }

    void OnGUI()
    {
        GUI.color = new Color(1,1,1,logoAlpha);
        if(firstTime)
            GUI.DrawTexture(Master2D.Rectangle("LOGO_SCREEN"), logo);
        else
        {
            foreach(var c in chars)
            {
                Rect r = Master2D.Rectangle(c.element);
                Rect buttonR = Master2D.Rectangle(c.button);
                Rect titleR = Master2D.Rectangle(c.title);
                GUI.DrawTexture(r,c.portrait);
                // The background is drawn after the portrait, so it lies over it.
                GUI.DrawTexture(r,background);
                GUI.Label(titleR,trans.Translate(c.titleTextID),titleStyle);
                // Buttons are greyed out once a choice is made, so a second click cannot start
                // another load.
                GUI.enabled = !loading;
                if(GUI.Button(buttonR,trans.Translate("choose"),buttonStyle))
                {
                    current = c.selects;
                    if(nextScene != "interface_main")
                    {
                        StartLevelLoader.loadLevel = nextScene;
                    }
                    Utils.LoadScene("interface_main");
                    loading = true;
                }
                GUI.enabled = true;
            }
        }
    }
}
