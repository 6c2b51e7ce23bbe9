/*
 * Keeps static caches of Translator objects by subject and of fonts by name, shared by all
 * instances. Files come from the project's data folder in the editor and from
 * Support.absoluteAddress elsewhere. GetTranslator returns at once, either a cached translator or
 * a new one built from mirrorFile, while a coroutine downloads its dictionary and then resolves
 * its font by waiting, downloading an asset bundle, or falling back to the default font. runCount
 * counts pending downloads so that WaitForTranslator can yield until all of them finish.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Languages : MonoBehaviour{
    public const string mirrorFile = "{\"language\":\"mirror\",\"subject\":\"mirror\",\"font\":\"mirror\",\"dictionary\":{}}";
    public static bool isLocal = false;
    public static string directory = "local/";
    public static string fileExtension = ".json.txt";

    public Font defaultFont;
    private static Font _defaultFont;

    private static Dictionary<string, Translator> translators = new Dictionary<string, Translator>();
    private static Dictionary<string, Font> fonts = new Dictionary<string, Font>();
    private static List<string> downloadingFonts = new List<string>();
    /// <summary>
    /// Bundles are unloaded with false on quit, so fonts already taken from them are kept.
    /// </summary>
    private static List<AssetBundle> cleanupList = new List<AssetBundle>();

    private static int runCount = 0;

    private void OnApplicationQuit(){
        foreach(AssetBundle bundle in cleanupList){
            bundle.Unload(false);
        }
    }
    private static void CheckOnline(){
        if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer){
            isLocal = false;
        }else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor){
            isLocal = true;
        }
    }
    private void Awake(){
        CheckOnline();
        // Only the first instance sets the default font; it is registered under its own name so
        // translators that name it need no download.
        if(_defaultFont == null){
            _defaultFont = defaultFont;
            DontDestroyOnLoad(_defaultFont);
            if(!fonts.ContainsKey(_defaultFont.name)){
                fonts.Add(_defaultFont.name, _defaultFont);
            }
        }
    }

    public static Translator GetTranslator(){
        return GetTranslator("localization");
    }

    public static Translator GetTranslator(string subject){
        CheckOnline();
        return translators.ContainsKey(subject) ? translators[subject] : LoadTranslator(subject);
    }

    private static Translator LoadTranslator(string subject){
        return LoadTranslator(subject, false);
    }

    private static Translator LoadTranslator(string subject, bool reload){
        if(subject != "localization"){
            Debug.Log("Translator subject '" + subject + "' changed to 'localization'.");
            subject = "localization";
        }
		string baseURL = Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor ? ("file://" + Application.dataPath + "/") : Support.absoluteAddress;
        Translator t;

        StringBuilder builder = new StringBuilder();
        builder.Append(baseURL);
        builder.Append(directory);
        builder.Append(subject);
        builder.Append(fileExtension);
        string address = builder.ToString();

        // Without reload, an existing translator is returned unchanged; with reload, the same
        // object is downloaded into again.
        if(translators.ContainsKey(subject)){
            if(reload){
                t = translators[subject];
            }else{
                return translators[subject];
            }
        }else{
            // Registering the mirror translator before the download gives callers a usable object
            // at once, and repeat calls do not start a second download.
            t = new Translator(mirrorFile, address);
            translators.Add(subject, t);
        }
        
        Coroutines.Run(DownloadTranslator(t, subject, address));
        return t;
    }

    private static IEnumerator DownloadTranslator(Translator t, string subject, string address){
        // runCount goes up before the request and down after it, whether the request succeeded or
        // failed.
        runCount++;
        WWW www = new WWW(address);
        yield return www;
        runCount--;

        // On error, the translator keeps its mirrorFile contents and no font is resolved.
        if(!string.IsNullOrEmpty(www.error)){
            Debug.LogError("Error downloading translator from: " + address +"\n"+ www.error);
            yield break;
        }
        t.LoadDictionary(www.text, address);
        yield return Coroutines.Run(LoadFont(t));
    }

    private static IEnumerator LoadFont(Translator t){
        if(downloadingFonts.Contains(t.fontName)){
            yield return WaitForFont(t.fontName);
        }else if(!fonts.ContainsKey(t.fontName)){
            yield return DownloadFont(t.fontName);
        }
        if(fonts.ContainsKey(t.fontName)){
            t.font = fonts[t.fontName];
        }else{
            // Registering the default font under the missing name means later translators that
            // name it skip the download.
            t.font = _defaultFont;
            fonts.Add(t.fontName, _defaultFont);
        }
    }

    private static IEnumerator DownloadFont(string fontName){
        string baseURL = Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor ? "file://"+Application.dataPath+"/" : Support.absoluteAddress;

        StringBuilder builder = new StringBuilder();
        builder.Append(baseURL);
        builder.Append(directory);
        builder.Append("fonts/");
        builder.Append(fontName);
        builder.Append(".unity3d");
        string address = builder.ToString();

        runCount++;
        WWW www = new WWW(address);
        yield return www;
        runCount--;

        if(!string.IsNullOrEmpty(www.error)){
            Debug.LogError("Error downloading font from '" + address + "'. Reverting to default: '" + _defaultFont.name + "'");
            yield break;
        }
        Font font = ExtractFont(www.assetBundle);
        if(font != null){
            fonts.Add(fontName, font);
        }
    }

    private static Font ExtractFont(AssetBundle assetBundle){
        if(assetBundle != null){
            cleanupList.Add(assetBundle);
            UnityEngine.Object obj = assetBundle.mainAsset;
            if(obj != null){
                // The bundle's main asset must be a Font, or this cast throws.
                Font font = (Font)obj;
                DontDestroyOnLoad(font);
                return font;
            }
            Debug.LogError("Couldn't load font from AssetBundle");
        }else{
            Debug.LogError("Couldn't load font. No valid AssetBundle");
        }
        return null;
    }

    public static Coroutine WaitForTranslator(){
        return Coroutines.Run(WaitForTranslatorImpl());
    }

    private static IEnumerator WaitForTranslatorImpl(){
        // Checks once per frame and finishes at once if nothing is pending.
        while(runCount > 0){
            yield return null;
        }
    }

    public static Coroutine WaitForFont(string fontName){
        return Coroutines.Run(WaitForFontImpl(fontName));
    }

    private static IEnumerator WaitForFontImpl(string fontName){
        // Finishes only once that name has been added to fonts.
        while(!fonts.ContainsKey(fontName)){
            yield return null;
        }
    }
}
