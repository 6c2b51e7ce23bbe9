/*
 * Sends game scores to a web service over Unity's WWW class. Each submission first fetches a key
 * from the server, waits for Cookies to load so it can read the username, then requests the save
 * URL with the score fields, the key and an MD5 hex digest of those values plus a fixed salt.
 * Replies are parsed as &-separated key=value pairs, and the raw text of each exchange is appended
 * to result, which debugReport and the debug overlay expose. One shared instance is found or
 * created on demand and kept across scene loads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

public class BelmeRen : MonoBehaviour {

    /// <summary>
    /// When false, Submit ends at once and leaves both submit flags as they were.
    /// </summary>
    public static bool useScoring = true;

    public bool debug = true;
    private bool showDebug = false;

    /// <summary>
    /// Concatenated directly ahead of the endpoint paths, which already begin with a slash.
    /// </summary>
    public string site = "__";
    public string gameID = "__";
    private const string login = "/games/score/get-key?game=";
    private const string dump = "/games/score/dump?game=";
    private const string submit = "/games/score/save?game=";

    private const string hashkey = "HASH_KEY_PLACEHOLDER";

    string username = string.Empty;
    string key = string.Empty;
    string result = "no response yet";
    MD5 md5;

    /// <summary>
    /// Both are reset at the start of each Submit; submitDone turns true once the save request
    /// returns, and submitOk only when the reply carries result=success.
    /// </summary>
    private bool submitOk = false;
    private bool submitDone = false;

    static BelmeRen _inst;

    public string debugReport { get { return result; } }
    public bool submitSucceeded { get { return submitOk; } }
    public bool submitCompleted { get { return submitDone; } }

    /// <summary>
    /// Looks for an existing component in the scene first; only when none exists does it create a
    /// GameObject, which then survives scene loads.
    /// </summary>
    public static BelmeRen instance {
        get {
            if (_inst == null) {
                _inst = FindObjectOfType(typeof(BelmeRen)) as BelmeRen;

                if (_inst == null) {
                    var obj = new GameObject("BelmeRen");
                    _inst = obj.AddComponent(typeof(BelmeRen)) as BelmeRen;
                    DontDestroyOnLoad(obj);
                }
            }

            return _inst;
        }
    }

    /// <summary>
    /// The MD5 instance is created here, so Start must have run before Crypt hashes a submission.
    /// </summary>
    void Start()
    {
        Cookies.instance.Initialize();
        md5 = MD5.Create();
    }

    /// <summary>
    /// Each shorter overload fills the missing values with 0, and all of them end in the
    /// four-argument version, which starts the coroutine.
    /// </summary>
    public Coroutine SubmitScore(int score)
    {
        return SubmitScore(score, 0);
    }

    public Coroutine SubmitScore(int score, int level)
    {
        return SubmitScore(score, level, 0);
    }

    public Coroutine SubmitScore(int score, int level, int opt1)
    {
        return SubmitScore(score, level, opt1, 0);
    }

    public Coroutine SubmitScore(int score, int level, int opt1, int opt2)
    {
        return StartCoroutine(Submit(score.ToString(), level.ToString(), opt1.ToString(), opt2.ToString()));
    }

    public Coroutine GetDump()
    {
        return StartCoroutine(Dump());
    }

    IEnumerator Dump()
    {
        WWW req = new WWW(site + dump + gameID);
        yield return req;
        result = req.text;
    }

    /// <summary>
    /// Stores the key from a success reply; on a network error or any other reply the key becomes
    /// the text "no key found", which Submit still sends.
    /// </summary>
    IEnumerator ObtainKey()
    {
        bool ready = false;
        Debug.Log("error: " + site + login + gameID);
        WWW req = new WWW(site + login + gameID);
        yield return req;
        Hashtable vals = null;
        if (req.error != null) {
            result = "error\n" + req.error +
                "\n" + site + login + gameID + "\n";
        }
        else {
            vals = ParseServerResponse(req.text);
            result = req.text + "\n";
            if (vals.Contains("result")) {
                // A reply without a result field counts as a failure.
                ready = ((string) vals["result"]) == "success";
            }
        }

        if (ready) {
            key = (string) vals["key"];
            result += "success\n" + key + "\n";
        }
        else {
            ready = true;
            key = "no key found";
            result += "failure\n";
        }
    }

    IEnumerator Submit(string score, string level, string opt1, string opt2)
    {
        if (!useScoring) {
            yield break;
        }
        submitOk = false;
        submitDone = false;
        // Yielding the started coroutine makes Submit wait until the key request has finished
        // before it builds the save URL.
        yield return StartCoroutine("ObtainKey");
        // The username goes into the hashed string, so the submission waits frame by frame until
        // cookies are loaded.
        while (!Cookies.instance.loaded) {
            yield return null;
        }
        username = Cookies.instance.GetCookie("username");

        WWW req = new WWW(site + submit + gameID + 
                            "&score=" + score +
                            "&level=" + level +
                            "&opt1=" + opt1 +
                            "&opt2=" + opt2 +
                            "&k=" + key +
                            "&h=" + CryptWB(score, level, opt1, opt2));
        result += req.url + "\n\n";
        yield return req;
        submitDone = true;
        if (req.error != null) {
            result += "error\n" + req.error +
                "\n" + site + login + gameID + "\n";
        }
        else {
            result += req.text + "\n";
            Hashtable vals = ParseServerResponse(req.text);
            if (vals.Contains("result")) {
                submitOk = ((string) vals["result"]) == "success";
            }
        }
    }

    /// <summary>
    /// Joins key, game id, username and the four fields, lower-cases them, then appends the salt
    /// unchanged. Example: key "ab", game "G1", user "Me", score 10 and zeros give "abg1me10000"
    /// followed by the salt.
    /// </summary>
    string CryptWB(string score, string level, string opt1, string opt2)
    {
        string salted = 
            (key + gameID + username + score +
                level + opt1 + opt2).ToLower() + hashkey;
        return Crypt(salted);
    }

    /// <summary>
    /// Hashes the default-encoded bytes of the text and writes each byte as two lowercase hex
    /// digits, giving a 32-character string.
    /// </summary>
    string Crypt(string data)
    {
        byte[] bytes = md5.ComputeHash(Encoding.Default.GetBytes(data));
        var result = new StringBuilder();

        for (int i = 0; i < bytes.Length; i++) {
            result.Append(bytes[i].ToString("x2"));
        }

        return result.ToString();
    }

    /// <summary>
    /// Splits on '&amp;' and then '='; a piece without exactly one '=' is dropped and a repeated
    /// key keeps its last value. Keys are trimmed but values are not, so
    /// "result=success&amp;key=abc" maps result to "success" and key to "abc".
    /// </summary>
    Hashtable ParseServerResponse(string response)
    {
        Hashtable values = new Hashtable();
        string[] pairs = response.Split(new char[]{'&'});
        foreach (string pair in pairs) {
            string[] vals = pair.Split(new char[]{'='});
            if (vals.Length == 2) {
                values[vals[0].Trim()] = vals[1];
            }
        }

        return values;
    }

    /// <summary>
    /// Draws the response log and, once cookies are loaded, one label per cookie 20 pixels apart,
    /// only when debug and showDebug are both true.
    /// </summary>
    void OnGUI()
    {
        if (debug && showDebug) {
            GUI.TextArea(new Rect(200, 0, 400, 600), result);
            if (Cookies.instance.loaded) {
                GUI.Label(new Rect(0, 0, 200, 20), "cookies: " + Cookies.instance.cookies.Count);
                int y = 20;
                foreach (DictionaryEntry entry in Cookies.instance.cookies) {
                    GUI.Label(new Rect(0, y, 200, 20),
                        entry.Key + "=" + entry.Value);
                    y += 20;
                }
            }
        }
    }
}
