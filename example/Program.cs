// The start: the host's part of the web player. It registers the opening scenes, gives the page
// address (into web/, with highscoredb pointing at the score server stand-in on 127.0.0.1), plays
// the page's cookie call, loads build index 0 and runs the loop headless for a fixed number of
// frames, then prints the log and the text the GUI drew in the last frame.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8085";
        int frames = args.Length > 1 ? int.Parse(args[1]) : 120;
        string web = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../web"));
        if (!Directory.Exists(web)) web = Path.GetFullPath("web");

        Engine.printLog = true;
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "example-playerprefs.json");
        Application.absoluteURL = new Uri(Path.Combine(web, "index.html")).AbsoluteUri + "?highscoredb=127.0.0.1:" + port + "&gameID=game-example";
        Application.dataPath = web;
        Engine.cookies = "username=player";
        Engine.page = (function, arguments) =>
        {
            if (function == "GetCookies") GameObject.Find((string)arguments[0]).SendMessage((string)arguments[1], Engine.cookies);
        };

        Scenes.Register();
        Engine.LoadScene(0);
        Engine.Run(frames);

        Console.WriteLine("--- loaded scene: " + Application.loadedLevelName + " after " + Time.frameCount + " frames");
        Console.WriteLine("--- the GUI drew:");
        // A text drawn with a drop shadow is drawn twice: print it once.
        foreach (string text in GUI.drawn.Where(d => !string.IsNullOrEmpty(d.text)).Select(d => d.text.Replace("\n", " / ")).Distinct())
            Console.WriteLine(text);
    }
}
