/*
 * Routes named events to subscribed components through one lazily created hub object. Subscribe
 * files each component in a table under a message name. Emit looks up that name and calls
 * SendMessage with the same name on each subscriber's GameObject, so receivers need a method named
 * like the message.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This is a global message hub, so you can send messages outside of the unity GameObject graph.
/// After subscribing, you can call Emit(<message>, <params>) from anywhere.
/// We don't clean up out-of-scope objects here yet, so only do this for static classes and scene-wide objects.
/// </summary>
public class MessageCenter : MonoBehaviour {
    private static MessageCenter _instance;

    /// <summary>
    /// This could be a table of arrays, but i wanted to use components a queues.
    /// </summary>
	private Hashtable hash;

    private static ArrayList _temp = new ArrayList();

    #region Instantiation

    public static MessageCenter instance {
        get {
            // This branch also runs after the hub is disabled, because OnDisable clears the field;
            // the new hub starts with an empty table, so earlier subscriptions are lost.
            if (_instance == null) {
                var go = new GameObject("MessageCenter");
                _instance = (MessageCenter) go.AddComponent(typeof(MessageCenter));
                _instance.hash = new Hashtable();
            }
            return _instance;
        }
    }

    void OnDisable() {
        _instance = null;
    }

    #endregion


    /// <summary>
    /// Add a subscriber
    /// </summary>
    /// <param name="type"></param>
    /// <param name="c"></param>
    public static void Subscribe(string type, Component c) {
        GetList(type).Add(c);
    }

    public static void Unsubscribe(string type, Component c) {
        GetList(type).Remove(c);
    }

    /// <summary>
    /// Creates the list on first use, so emitting a name nobody subscribed to just iterates an
    /// empty list.
    /// </summary>
    static ArrayList GetList(string type) {
        if (!instance.hash.ContainsKey(type)) {
            instance.hash.Add(type, new ArrayList());
        }
        return (ArrayList)(instance.hash[type]);
    }

    public static void Emit(string message, object param) {
        _temp.Clear();

        // SendMessage already reaches every component on a GameObject, so each GameObject gets the
        // message once even if several of its components subscribed. Destroyed components compare
        // equal to null and are skipped, but they stay in the list. A copy is walked, so receivers
        // may subscribe or unsubscribe while they handle the message.
        foreach (Component go in GetList(message).ToArray()) {
            if (go != null && !_temp.Contains(go.gameObject)) {
                go.gameObject.SendMessage(message, param);
                _temp.Add(go.gameObject);
            }
        }
    }
}
