/*
 * Describes one animation a construct plays when fired: the full-body clip, the upper-body clip used
 * instead while the hero moves (empty for none), where in the clip the first shot of a burst starts,
 * and at which point of the clip the projectile leaves (both normalized times).
 */

[System.Serializable]
public class AnimationDefinition {
    public string name = "";
    public string partialVersion = "";
    public float startOfFirstAnim;
    public float projectileLaunchFraction;
}
