/*
 * The cookies of the page the web player runs in. In a web player they belong to the page, so
 * Initialize asks the page for them: the page's GetCookies function answers by sending its cookie
 * string back to this object as a SetCookies message, which fills the table and sets loaded.
 */
using UnityEngine;
using System.Collections;

public class Cookies : MonoBehaviour {

    public Hashtable cookies = new Hashtable();

    private bool _loaded = false;
    public bool loaded { get { return _loaded; } }

    static Cookies _inst;

    public static Cookies instance {
        get {
            if (_inst == null) {
                _inst = FindObjectOfType(typeof(Cookies)) as Cookies;

                if (_inst == null) {
                    var obj = new GameObject("Cookies");
                    _inst = obj.AddComponent(typeof(Cookies)) as Cookies;
                    DontDestroyOnLoad(obj);
                }
            }

            return _inst;
        }
    }

    public void Initialize()
    {
        Application.ExternalCall("GetCookies", gameObject.name, "SetCookies");
    }

    void SetCookies(string cookieString)
    {
        cookies.Clear();
        foreach (string pair in cookieString.Split(';')) {
            int eq = pair.IndexOf('=');
            if (eq > 0) {
                cookies[pair.Substring(0, eq).Trim()] = WWW.UnEscapeURL(pair.Substring(eq + 1).Trim());
            }
        }
        _loaded = true;
    }

    public string GetCookie(string name)
    {
        return cookies.Contains(name) ? (string) cookies[name] : string.Empty;
    }
}
