// Boot and translations.
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Registers a scene named "boot" that holds Languages and LoadLanguages with the given topics.
    /// The tests add it first, so Engine.LoadScene(0) starts there.
    /// </summary>
    internal static void AddBootScene(params string[] topics)
    {
        Engine.AddScene("boot", () =>
        {
            GameObject go = new GameObject("Languages");
            go.AddComponent<Languages>().defaultFont = new Font { name = "GameFont" };
            go.AddComponent<LoadLanguages>().topics = topics;
        });
    }

    [Fact]
    public void BootLoadsTheTranslationsThenTheNextScene()
    {
        Host.Reset("", false);
        AddBootScene("localization", "pausemenu");
        Engine.AddScene("interface_main", () => new GameObject("Menu"));
        Engine.LoadScene(0);

        // The check passes only if boot hands over to "interface_main" within 100 frames, which
        // happens after the topics have loaded.
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "interface_main", 100));
        Translator t = Languages.GetTranslator("pausemenu");
        Assert.Equal("English", t.language);
        // The two arguments fill the entry's placeholders in order, and a key with no entry comes
        // back unchanged.
        Assert.Equal("Ring energy: 3 / 10", t.TranslateReplace("RingEnergyStatus", "3", "10"));
        Assert.Equal("NoSuchKey", t.Translate("NoSuchKey"));
        Assert.Equal("GameFont", t.font.name);
        Assert.NotNull(GameObject.Find("Menu"));
        Host.NoExceptions();
    }

    [Fact]
    public void AFileThatIsNotJsonLeavesTheMirrorTranslator()
    {
        Host.Reset("", false);
        // A fresh temporary folder holds a "local/localization.json.txt" that is not valid JSON.
        // webRoot points at it as a file URI ending in a slash, so paths below it resolve inside
        // the folder.
        string dir = Path.Combine(Path.GetTempPath(), "page-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "local"));
        File.WriteAllText(Path.Combine(dir, "local", "localization.json.txt"), "{\"language\": oops");
        Host.SetStatic(typeof(Support), "webRoot", new System.Uri(dir + "/").AbsoluteUri);
        try
        {
            AddBootScene("localization");
            Engine.AddScene("next", () => { });
            Engine.LoadScene(0);
            Assert.True(Engine.RunUntil(() => Application.loadedLevel == 1, 100));

            Translator t = Languages.GetTranslator();
            Assert.Equal("mirror", t.language);
            Assert.Equal("Paused", t.Translate("Paused"));
            Assert.True(Host.Logged("Error: 13: ge\": oops"), string.Join("\n", Engine.log));
        }
        finally
        {
            // webRoot is cleared in finally so that later tests do not read from the temporary
            // folder, even when an assertion failed.
            Host.SetStatic(typeof(Support), "webRoot", "");
        }
    }
}
