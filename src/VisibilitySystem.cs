/*
 * Runs a singleton coroutine that checks each active watcher against every other active prey for
 * range, view cone and a clear linecast. It keeps a per-watcher list of visible prey and fires
 * OnEnterView or OnExitView on the watcher whenever that list changes. Work is spread across
 * frames by yielding after groups of watcher updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VisibilitySystem : MonoBehaviour {
    public LayerMask ignoreLayer;
    public static VisibilitySystem instance;
    public int numberOfGroups = 5;

    private List<Eyes> watchers = new List<Eyes>();
    private List<Eyes> prey = new List<Eyes>(1);
    /// <summary>
    /// Maps each watcher to the prey it can see now; the entry is created on subscribe so
    /// UpdateEyes can index it directly.
    /// </summary>
    private Dictionary<Eyes, List<Eyes>> lookup = new Dictionary<Eyes, List<Eyes>>();

    void Awake() {
        instance = this;
    }

    // Use this for initialization
    void Start() {
        StartCoroutine(UpdateVisibility());
    }

    void OnDisable() {
        instance = null;
    }

    public void SubscribeWatcher(Eyes e) {
        watchers.Add(e);
        lookup.Add(e, new List<Eyes>(1));
    }

    public void SubscribePrey(Eyes e) {
        prey.Add(e);
    }

    public void UnsubscribeWatcher(Eyes e) {
        watchers.Remove(e);
        lookup.Remove(e);
    }

    public void UnsubscribePrey(Eyes e) {
        prey.Remove(e);
        // Drops the removed prey from each watcher's list, firing OnExitView only for watchers
        // that could see it.
        foreach (Eyes w in watchers) {
            if (lookup[w].Remove(e)) {
                w.OnExitView(e);
            }
        }
    }

    private IEnumerator UpdateVisibility() {
        while (true) {
            // Integer division with a floor of 2: with 23 watchers and 5 groups, 23/5 = 4, so the
            // sweep yields each time the count of active updates reaches a multiple of 4.
            int groupSize = Mathf.Max(2, watchers.Count / numberOfGroups);
            int cnt = 0;

            for (int i = 0; i < watchers.Count; ++i) {
                if (watchers[i].isActive) {
                    UpdateEyes(watchers[i]);
                    ++cnt;
                }

                if (cnt % groupSize == 0)
                    yield return null;
            }
            // Makes each full sweep end on a yield, even when no watchers exist.
            yield return null;
        }
    }

    private void UpdateEyes(Eyes e) {
        LayerMask layer = e.layerMask;
        List<Eyes> visible = lookup[e];
        foreach (Eyes p in prey) {
            if (e == p || !p.isActive)
                continue;
            LayerMask layer2 = p.layerMask;
            Vector3 delta = p.position - e.position;
            float sqrPreyDist = delta.magnitude;
            // The distance is compared with the range, then the dot product of the unit direction
            // and forward (the cosine of the off-axis angle) must reach viewAngle; for example,
            // 0.5 accepts prey within 60 degrees of forward.
            if (sqrPreyDist < e.viewRange && Vector3.Dot(delta / sqrPreyDist, e.forward) >= e.viewAngle) {
                // The mask leaves out both layer masks and the system's ignore layer, so only
                // objects on other layers can block sight.
                if (!Physics.Linecast(e.position, p.position, ~(layer.value | layer2.value | ignoreLayer.value))) {
                    if (!visible.Contains(p)) {
                        visible.Add(p);
                        e.OnEnterView(p);
                    }
                    continue;
                }
            }
            // Reached when the prey is out of range, outside the cone or blocked: if it was seen
            // before, it is removed and reported as lost.
            if (visible.Contains(p)) {
                visible.Remove(p);
                e.OnExitView(p);
            }
        }
    }
}
