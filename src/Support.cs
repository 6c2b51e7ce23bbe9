/*
 * Static web helpers: a salted SHA-256 hex digest, reading query parameters from the page address,
 * and the folder part of that address.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class Support {
    public static string hashKey = "HASH_KEY_PLACEHOLDER";

    private static SHA256 crypter = new SHA256Managed();
    private static string webRoot = string.Empty;

    public static string GetHash(string data) {
        // convert to bytes
        StringBuilder sb = new StringBuilder();
        sb.Append(data);
        sb.Append(hashKey);

        // The string is data followed by hashKey. The 32-byte digest becomes 64 lowercase hex
        // characters, and the StringBuilder is cleared and reused for that output.
        byte[] hash = crypter.ComputeHash(Encoding.Default.GetBytes(sb.ToString()));

        sb.Length = 0;
        for (int i = 0; i < hash.Length; i++) {
            sb.Append(hash[i].ToString("x2"));
        }

        return sb.ToString();
    }

    public static string GetParameter(string s) {
        return GetParameter(s, string.Empty);
    }

    public static string GetParameter(string s, string defaultValue) {
        // Everything after the first '?' is split on '&' and then on '='. The first pair whose
        // trimmed key matches wins. Values are returned untrimmed and undecoded, and pairs with no
        // '=' or more than one are skipped. For "page.html?lvl=3&x", "lvl" gives "3" and "x" gives
        // the default.
        string[] loc = Application.absoluteURL.Split('?');

        if (loc.Length < 2) {
            return defaultValue;
        }

        string paramsString = loc[1];
        string[] param;
        foreach (string str in paramsString.Split('&')) {
            param = str.Split('=');
            if (param.Length == 2 && param[0].Trim() == s) {
                return param[1];
            }
        }

        return defaultValue;
    }

    public static string absoluteAddress {
        get {
            if (webRoot == null || webRoot == string.Empty) {
                // Keeps everything up to and including the last '/'. The result is cached, so
                // later address changes are not seen once it is non-empty.
                int i = Application.absoluteURL.LastIndexOf('/');

                // strip trailing /blah.php?x=3.. thing
                webRoot = Application.absoluteURL.Substring(0, i + 1);
            }

            return webRoot;
        }
    }

}
