/*
 * Sits on each animated model and holds, per animation clip name, the cross-fade-in time, the
 * base playback speed and the layer, which it gives the model's Animation state when it wakes, so
 * that one-shot clips play above the movement clips. Callers find it with GetComponentInChildren
 * and ask by clip name; a clip that is not listed gets the defaults. The base speed is stored here
 * rather than read back from the AnimationState, because callers scale the state's speed by
 * bonuses on top of it.
 */
using UnityEngine;

public class AnimationProperties : MonoBehaviour {

    [System.Serializable]
    public class ClipProperties {
        public string name = "";
        public float fadeInTime = 0.3f;
        public float baseSpeed = 1.0f;
        public int layer;
    }

    public float defaultFadeInTime = 0.3f;
    public float defaultBaseSpeed = 1.0f;
    public ClipProperties[] clips = new ClipProperties[0];

    void Awake() {
        foreach (ClipProperties c in clips) {
            animation[c.name].layer = c.layer;
        }
    }

    ClipProperties Find(string clip) {
        foreach (ClipProperties c in clips) {
            if (c.name == clip) {
                return c;
            }
        }
        return null;
    }

    public float GetFadeInTime(string clip) {
        ClipProperties c = Find(clip);
        return c != null ? c.fadeInTime : defaultFadeInTime;
    }

    public float GetBaseSpeed(string clip) {
        ClipProperties c = Find(clip);
        return c != null ? c.baseSpeed : defaultBaseSpeed;
    }
}
