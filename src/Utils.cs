/*
 * Gathers static helpers for a Unity game: tolerance tests for vectors and quaternions, random
 * picks from boxes, arrays and lists, layer-mask conversions, bounding-box and screen-rectangle
 * math, immediate-mode GUI widgets, material color access and scene-hierarchy searches. The
 * animation, fade and scene-loading helpers wrap private iterator methods and start them through
 * Coroutines.Run, returning the Coroutine so a caller can yield on it. Several helpers build on
 * each other, for example GetObjectBBX calls GetCombinedBBX, which starts from GetEmptyBox, and
 * ReadTexture goes through TransformToBoundsSpace. The one piece of shared state is the skin
 * cached in _empty, built on first use by SimpleStatBar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utils
{
    public static Vector3 VectorXYZ(float xyz)
    {
        return new Vector3(xyz, xyz, xyz);
    }
    /// <summary>
    /// Each component must differ by strictly less than 0.01, so a difference of exactly 0.01
    /// counts as unequal.
    /// </summary>
    public static bool ApproximatelyEqual(Vector3 a, Vector3 b)
    {
        return Mathf.Abs(a.x - b.x) < 0.01f &&
            Mathf.Abs(a.y - b.y) < 0.01f &&
            Mathf.Abs(a.z - b.z) < 0.01f;
    }

    /// <summary>
    /// Compares raw components, so q and -q, which describe the same rotation, are not equal here.
    /// </summary>
    public static bool ApproximatelyEqual(Quaternion a, Quaternion b)
    {
        return Mathf.Abs(a.x - b.x) < 0.01f &&
            Mathf.Abs(a.y - b.y) < 0.01f &&
            Mathf.Abs(a.z - b.z) < 0.01f &&
            Mathf.Abs(a.w - b.w) < 0.01f;
    }

    public static bool ApproximatelyEqual(Quaternion a, Quaternion b, float threshold)
    {
        return Mathf.Abs(a.x - b.x) < threshold &&
            Mathf.Abs(a.y - b.y) < threshold &&
            Mathf.Abs(a.z - b.z) < threshold &&
            Mathf.Abs(a.w - b.w) < threshold;
    }

    public static bool ApproximatelyEqual(Vector3 a, Vector3 b, float threshold)
    {
        return Mathf.Abs(a.x - b.x) < threshold &&
            Mathf.Abs(a.y - b.y) < threshold &&
            Mathf.Abs(a.z - b.z) < threshold;
    }


    /// <summary>
    /// Zeroes y on the by-value copy, so the caller's vector is unchanged.
    /// </summary>
    public static Vector3 FlattenY(Vector3 v)
    {
        v.y = 0;
        return v;
    }

    public static Vector3 RandomVectorInBox(Bounds box)
    {
        Vector3 v = new Vector3();
        v.x = UnityEngine.Random.Range(box.min.x, box.max.x);
        v.y = UnityEngine.Random.Range(box.min.y, box.max.y);
        v.z = UnityEngine.Random.Range(box.min.z, box.max.z);

        return v;
    }

    /// <summary>
    /// The random point lies at the full diagonal length from the center. That is twice the
    /// half-diagonal, so it is always outside the box, and clamping each axis pulls it onto the box
    /// surface.
    /// </summary>
    public static Vector3 RandomVectorOnBox(Bounds box)
    {
        Vector3 v = box.center + UnityEngine.Random.onUnitSphere * box.size.magnitude;

        v.x = Mathf.Clamp(v.x, box.min.x, box.max.x);
        v.y = Mathf.Clamp(v.y, box.min.y, box.max.y);
        v.z = Mathf.Clamp(v.z, box.min.z, box.max.z);

        return v;
    }

    /// <summary>
    /// Returns an int in [a, b) that differs from index; Random.Range with ints excludes b.
    /// Reversed bounds are swapped first. If the range holds at most one value, the method returns
    /// index unchanged rather than loop forever. Example: a=0, b=4, index=2 redraws until it gets
    /// 0, 1 or 3.
    /// </summary>
    public static int PickRandomNotSame(int a, int b, int index)
    {
        if (b < a)
        {
            a += b;
            b = a - b;
            a -= b;
        }

        if (b - a <= 1)
        {
            return index;
        }

        int d;
        do
        {
            d = UnityEngine.Random.Range(a, b);
        } while (d == index);

        return d;
    }

    /// <summary>
    /// Returns null for a null or empty array, while the generic List overload below throws
    /// instead.
    /// </summary>
    public static object PickRandom(this Array a)
    {
        if (a == null || a.Length == 0)
        {
            return null;
        }

        int index = UnityEngine.Random.Range(0, a.Length);
        return a.GetValue(index);
    }

    /// <summary>
    /// Walks the running sum of odds until it passes a single uniform draw. Example: odds {0.2,
    /// 0.5, 0.3} and r=0.6 give sums 0.2 then 0.7, so index 1 is chosen. If the odds sum to less
    /// than r, nothing is picked and null is returned.
    /// </summary>
    public static object PickRandom(Array a, float[] odds)
    {
        if (a == null || a.Length == 0 || a.Length != odds.Length)
        {
            return null;
        }

        float r = UnityEngine.Random.value;
        float prev = 0;
        for (int i = 0; i < odds.Length; i++)
        {
            prev += odds[i];
            if (r < prev)
            {
                return a.GetValue(i);
            }
        }

        return null;
    }

    public static object PickRandom(IList al)
    {
        if (al == null || al.Count == 0)
        {
            return null;
        }

        int index = UnityEngine.Random.Range(0, al.Count);
        return al[index];
    }

    /// <summary>
    /// Unlike the IList overload, an empty or null list throws instead of returning a default
    /// value.
    /// </summary>
    public static T PickRandom<T>(this List<T> al)
    {
        if (al == null || al.Count == 0)
        {
            throw new Exception("list is empty");
        }

        int index = UnityEngine.Random.Range(0, al.Count);
        return al[index];
    }

    /// <summary>
    /// Removes the chosen item from the caller's list, so repeated calls draw without replacement
    /// until the list is empty, then return null.
    /// </summary>
    public static object PickRandomAndRemove(IList al)
    {
        if (al == null || al.Count == 0)
        {
            return null;
        }

        int index = UnityEngine.Random.Range(0, al.Count);
        object rv = al[index];
        al.RemoveAt(index);

        return rv;
    }

    public static T PickRandomAndRemove<T>(List<T> al)
    {
        if (al == null || al.Count == 0)
        {
            throw new Exception("list is empty");
        }

        int index = UnityEngine.Random.Range(0, al.Count);
        T rv = al[index];
        al.RemoveAt(index);

        return rv;
    }

    /// <summary>
    /// Matches only masks with exactly one bit set. Example: a mask value of 8 (binary 1000) gives
    /// 3. Any other mask, including one with several bits, falls through to 0.
    /// </summary>
    public static int ToLayerNumber(LayerMask mask)
    {
        for (int i = 0; i < 32; i++)
        {
            if (1 << i == mask.value)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Because ToLayerNumber falls back to 0, a mask with several bits yields the name of layer 0.
    /// </summary>
    public static string ToLayerName(LayerMask mask)
    {
        return LayerMask.LayerToName(ToLayerNumber(mask));
    }

    /// <summary>
    /// Splits a mask into one single-bit mask per set bit, in ascending layer order; the int is
    /// converted to a LayerMask implicitly on Add.
    /// </summary>
    public static LayerMask[] EnumerateLayers(LayerMask mask)
    {
        List<LayerMask> masks = new List<LayerMask>();
        for (int i = 0; i < 32; i++)
        {
            if ((1 << i & mask.value) != 0)
                masks.Add(1 << i);
        }
        return masks.ToArray();
    }

    /// <summary>
    /// Tests in the x-y plane only: both the mouse point and the box center are set to z=0, and the
    /// box is given a z half-extent of 100, so depth never causes a miss.
    /// </summary>
    public static bool CheckMouseOverlap(Camera cam, Renderer ren)
    {
        Vector3 mpoint = cam.ScreenToWorldPoint(Input.mousePosition);
        mpoint.z = 0;

        Bounds b = ren.bounds;
        Vector3 center = b.center;
        center.z = 0;
        b.center = center;

        center = b.extents;
        center.z = 100;
        b.extents = center;

        return b.Contains(mpoint);
    }

    /// <summary>
    /// Returns 0 to 360 degrees around the world up axis. Example: a=forward gives Cross(a,
    /// up)=(-1,0,0). For b=right the dot is -1, so the result is 90; for b=left the dot is 1, so
    /// the result is 360-90=270.
    /// </summary>
    public static float FullAngle(Vector3 a, Vector3 b)
    {
        a = a.normalized;
        b = b.normalized;
        float angle = Vector3.Angle(a, b);
        float dot = Vector3.Dot(b, Vector3.Cross(a, Vector3.up));
        if (dot > 0)
        {
            return 360 - angle;
        }
        else
        {
            return angle;
        }
    }

    public static LayerMask GetLayer(int number)
    {
        return (LayerMask)(1 << number);
    }

    public static LayerMask GetLayer(string name)
    {
        return (LayerMask)(1 << LayerMask.NameToLayer(name));
    }

    /// <summary>
    /// Uses the fractional part of t: 0.3 gives 0 and 1.7 gives 1. For negative t, C# % keeps the
    /// sign, so -0.3 stays below 0.5 and gives 0.
    /// </summary>
    public static float SquareWave(float t)
    {
        return (t % 1.0f) < 0.5 ? 0 : 1;
    }

    /// <summary>
    /// Not clamped, so a frac outside 0..1 extrapolates past the endpoints, unlike the Rect
    /// overload below.
    /// </summary>
    public static Vector2 Lerp(Vector2 from, Vector2 to, float frac)
    {
        return new Vector2(from.x + (to.x - from.x) * frac, from.y + (to.y - from.y) * frac);
    }

    public static Rect Lerp(Rect from, Rect to, float frac)
    {
        Rect rv = new Rect();
        frac = Mathf.Clamp(frac, 0, 1);
        rv.x = from.x + (to.x - from.x) * frac;
        rv.y = from.y + (to.y - from.y) * frac;
        rv.width = from.width + (to.width - from.width) * frac;
        rv.height = from.height + (to.height - from.height) * frac;

        return rv;
    }

    /// <summary>
    /// Sends OnDestroy to every component on the object and its children, then queues the object
    /// for destruction.
    /// </summary>
    public static void SafeDestroy(this GameObject go)
    {
        go.BroadcastMessage("OnDestroy", null, SendMessageOptions.DontRequireReceiver);
        UnityEngine.Object.Destroy(go);
    }

    public static bool HasClip(this Animation a, string c)
    {
        foreach (AnimationState s in a)
        {
            if (s.clip.name == c) return true;
        }

        return false;
    }

    /// <summary>
    /// CrossFade starts the blend, and the returned coroutine ends once the state's normalized time
    /// reaches magnitude 1 or the state is destroyed.
    /// </summary>
    public static Coroutine PlayAnimation(Animation m, string name, float crossIn)
    {
        m.CrossFade(name, crossIn);
        return Coroutines.Run(WaitForAnim(m[name]));
    }

    public static Coroutine FadeOutAnimation(Animation m, string name, float duration)
    {
        m.Blend(name, 0f, duration);
        return Coroutines.Run(WaitForAnimWeight(m, name));
    }

    public static Coroutine PlayAndFadeOutAnimation(Animation m, string name, float crossIn, float crossOut)
    {
        return Coroutines.Run(PlayFadeImpl(m, name, crossIn, crossOut));
    }

    /// <summary>
    /// Each phase is yielded in order, so fading out starts only after the play phase ends. The
    /// Animation is checked again between the phases because it may have been destroyed while
    /// waiting.
    /// </summary>
    private static IEnumerator PlayFadeImpl(Animation m, string name, float crossIn, float crossOut)
    {
        m.CrossFade(name, crossIn);
        yield return Coroutines.Run(WaitForAnim(m[name]));
        if (m)
        {
            m.Blend(name, 0f, crossOut);
            yield return Coroutines.Run(WaitForAnimWeight(m, name));
        }
    }

    private static IEnumerator WaitForAnim(AnimationState ans)
    {
        // The Abs lets a state whose normalized time runs negative also end at magnitude 1.
        while (ans && Mathf.Abs(ans.normalizedTime) < 1)
            yield return null;
    }

    /// <summary>
    /// Waits until the Blend has brought the weight to 0, then pins it at exactly 0 and stops the
    /// state. The final step is skipped if the Animation was destroyed meanwhile.
    /// </summary>
    private static IEnumerator WaitForAnimWeight(Animation m, string name)
    {
        while (m && Mathf.Abs(m[name].weight) > 0)
            yield return null;

        if (m)
        {
            m[name].weight = 0;
            m.Stop(name);
        }
    }

    /// <summary>
    /// Min is set to positive infinity and max to negative infinity, so the box holds no point
    /// until the first Encapsulate call grows it to that point.
    /// </summary>
    public static Bounds GetEmptyBox()
    {
        Bounds bbx = new Bounds();
        bbx.SetMinMax(
            VectorXYZ(float.PositiveInfinity),
            VectorXYZ(float.NegativeInfinity)
            );
        return bbx;
    }

    /// <summary>
    /// With no renderers, the result is the empty box from GetEmptyBox and not a zero-size box at
    /// the origin.
    /// </summary>
    public static Bounds GetCombinedBBX(Renderer[] rens)
    {
        Bounds bbx = GetEmptyBox();
        foreach (Renderer ren in rens)
        {
            bbx.Encapsulate(ren.bounds);
        }
        return bbx;
    }

    public static Bounds GetObjectBBX(GameObject go)
    {
        return GetCombinedBBX(go.GetComponentsInChildren<Renderer>());
    }

    /// <summary>
    /// Projects all eight corners of a local-space box through src into screen space with
    /// Camera.main and grows bbx around them. The screen z of each corner is the depth from the
    /// camera.
    /// </summary>
    private static Bounds ExpandScreenBox(Bounds bbx, Bounds newBounds, Transform src)
    {
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.min.x, newBounds.min.y, newBounds.min.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.min.x, newBounds.min.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.min.x, newBounds.max.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.max.x, newBounds.max.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.max.x, newBounds.max.y, newBounds.min.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.max.x, newBounds.min.y, newBounds.min.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.max.x, newBounds.min.y, newBounds.max.z)));
        bbx.Encapsulate(Camera.main.WorldToScreenPoint(src.TransformPoint(
            newBounds.min.x, newBounds.max.y, newBounds.min.z)));
        return bbx;
    }

    /// <summary>
    /// Setting size keeps the center, so scale grows or shrinks the box about its middle. Screen
    /// space has y pointing up while a GUI Rect has y pointing down, so y is flipped. Example:
    /// Screen.height=600 and a box spanning y 400 to 500 gives a Rect with y=100 and height 100.
    /// </summary>
    public static Rect GetScreenBBX(GameObject go, float scale)
    {
        MeshFilter[] filters = go.GetComponentsInChildren<MeshFilter>();
        Bounds bbx = GetEmptyBox();
        foreach (MeshFilter filter in filters)
        {
            bbx = ExpandScreenBox(bbx, filter.sharedMesh.bounds, filter.transform);

        }
        bbx.size *= scale;
        return new Rect(bbx.min.x, Screen.height - bbx.max.y, bbx.size.x, bbx.size.y);
    }

    /// <summary>
    /// Maps a point to 0..1 within the box on each axis. Example: x=15 with min 10 and size 20
    /// gives 0.25. A zero-size axis divides by zero, which in float math gives infinity or NaN.
    /// </summary>
    public static Vector3 TransformToBoundsSpace(Vector3 vec, Bounds bbx)
    {
        return new Vector3(
            (vec.x - bbx.min.x) / bbx.size.x,
            (vec.y - bbx.min.y) / bbx.size.y,
            (vec.z - bbx.min.z) / bbx.size.z);
    }

    public static Vector2 TransformToBoundsSpace(Vector2 vec, Rect bbx)
    {
        return new Vector2(
            (vec.x - bbx.xMin) / bbx.width,
            (vec.y - bbx.yMin) / bbx.height);
    }

    /// <summary>
    /// Inverse of the Rect overload of TransformToBoundsSpace: 0.25 across a Rect at xMin 10 with
    /// width 20 maps back to 15.
    /// </summary>
    public static Vector2 TransformFromBoundsSpace(Vector2 vec, Rect bbx)
    {
        return new Vector2(
            vec.x * bbx.width + bbx.xMin,
            vec.y * bbx.height + bbx.yMin);
    }

    /// <summary>
    /// Converts both corners separately, so a src that extends beyond bbx gives values outside
    /// 0..1.
    /// </summary>
    public static Rect TransformToBoundsSpace(Rect src, Rect bbx)
    {
        Vector2 min = new Vector2(src.xMin, src.yMin);
        Vector2 max = new Vector2(src.xMax, src.yMax);

        min = TransformToBoundsSpace(min, bbx);
        max = TransformToBoundsSpace(max, bbx);

        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }

    /// <summary>
    /// Rescales only when the vector is longer than length, keeping its direction; shorter vectors
    /// come back as they are.
    /// </summary>
    public static Vector3 ClampVector(Vector3 v, float length)
    {
        float curr = v.magnitude;
        if (curr > length)
        {
            return v / curr * length;
        }
        else return v;
    }

    /// <summary>
    /// Same mapping as TransformFromBoundsSpace: it places a 0..1 UV inside the sub-rectangle
    /// uvRect.
    /// </summary>
    public static Vector2 FractUV(Vector2 uv, Rect uvRect)
    {
        return new Vector2(uvRect.xMin + uv.x*uvRect.width
            ,uvRect.yMin + uv.y*uvRect.height);
    }

    /// <summary>
    /// Returns black for a null or empty array. Otherwise the clamped time goes to ArrayLerp, and
    /// its low, high and fraction members pick the two colors to blend.
    /// </summary>
    public static Color LerpColorArray(Color[] colors, float time)
    {
        if (colors == null || colors.Length == 0)
        {
            return Color.black;
        }

        time = Mathf.Clamp(time, 0, 1);
        ArrayLerp lerp = new ArrayLerp(colors, time);

        return Color.Lerp(colors[lerp.low], colors[lerp.high], lerp.fraction);
    }

    /// <summary>
    /// The explicit cast throws InvalidCastException if texture is some other Texture type; all
    /// eight state backgrounds get the same image.
    /// </summary>
    public static void SetAllTextures(GUIStyle style, Texture texture)
    {
        style.normal.background = (Texture2D)texture;
        style.hover.background = (Texture2D)texture;
        style.active.background = (Texture2D)texture;
        style.onHover.background = (Texture2D)texture;
        style.onNormal.background = (Texture2D)texture;
        style.onActive.background = (Texture2D)texture;
        style.focused.background = (Texture2D)texture;
        style.onFocused.background = (Texture2D)texture;
    }

    public static void SetAllColors(GUIStyle style, Color color)
    {
        style.normal.textColor = color;
        style.hover.textColor = color;
        style.active.textColor = color;
        style.onHover.textColor = color;
        style.onNormal.textColor = color;
        style.onActive.textColor = color;
        style.focused.textColor = color;
        style.onFocused.textColor = color;
    }

    /// <summary>
    /// Appends m after the existing materials and returns the last entry as read back from the
    /// renderer.
    /// </summary>
    public static Material PushMaterial(Renderer r, Material m)
    {
        List<Material> mats = new List<Material>(r.materials);
        mats.Add(m);
        r.materials = mats.ToArray();
        return r.materials[r.materials.Length - 1];
    }

    /// <summary>
    /// On a renderer with no materials, RemoveAt(-1) throws ArgumentOutOfRangeException.
    /// </summary>
    public static void PopMaterial(Renderer r)
    {
        List<Material> mats = new List<Material>(r.materials);
        mats.RemoveAt(mats.Count - 1);
        r.materials = mats.ToArray();
    }

    /// <summary>
    /// Solves |p1 + t*d - p3|^2 = r^2 for t, with d the unit direction, so a is always 1. Returns
    /// the point for the smaller root, which may lie behind p1. Example: center at the origin, r=1,
    /// p1=(-3,0,0), d=(1,0,0) give b=-6, c=8 and roots 2 and 4, so the result is (-1,0,0). With no
    /// intersection the square root is NaN, and so is the result.
    /// </summary>
    public static Vector3 GetSphereIntersection(Vector3 p3, float r, Vector3 p1, Vector3 lineDirection)
    {
        Vector3 direction = lineDirection.normalized;
        Vector3 p2 = (p1 + direction);

        float a = (p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y) + (p2.z - p1.z) * (p2.z - p1.z);
        float b = 2 * ((p2.x - p1.x) * (p1.x - p3.x) + (p2.y - p1.y) * (p1.y - p3.y) + (p2.z - p1.z) * (p1.z - p3.z));
        float c = p3.x * p3.x + p3.y * p3.y + p3.z * p3.z + p1.x * p1.x + p1.y * p1.y + p1.z * p1.z - 2 * (p3.x * p1.x + p3.y * p1.y + p3.z * p1.z) - r * r;

        float i1 = (-b - Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a);
        float i2 = (-b + Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a);

        return p1 + (i1 < i2 ? i1 : i2) * direction;
    }

    public static Matrix4x4 GetFrustumMatrix(Frustum f)
    {
        return GetFrustumMatrix(f.bottom, f.top, f.left, f.right, f.near, f.far);
    }

    /// <summary>
    /// Builds the classic OpenGL-style perspective frustum matrix for a camera looking down -z. The
    /// row 3 entry of -1 copies -z into w for the perspective divide. When left=-right and
    /// bottom=-top, C and D are 0.
    /// </summary>
    public static Matrix4x4 GetFrustumMatrix(float bottom, float top, float left, float right, float near, float far)
    {
        Matrix4x4 pr = new Matrix4x4();

        float A = 2 * near / (right - left);
        float B = 2 * near / (top - bottom);
        float C = (right + left) / (right - left);
        float D = (top + bottom) / (top - bottom);
        float E = (near + far) / (far - near);
        float F = 2 * far * near / (far - near);

        pr[0, 0] = A;
        pr[0, 1] = 0;
        pr[0, 2] = C;
        pr[0, 3] = 0;

        pr[1, 0] = 0;
        pr[1, 1] = B;
        pr[1, 2] = D;
        pr[1, 3] = 0;

        pr[2, 0] = 0;
        pr[2, 1] = 0;
        pr[2, 2] = -E;
        pr[2, 3] = -F;

        pr[3, 0] = 0;
        pr[3, 1] = 0;
        pr[3, 2] = -1;
        pr[3, 3] = 0;

        return pr;
    }

    /// <summary>
    /// The dot with perpendicularReference picks which side the vector is on. A negative dot
    /// mirrors the 0..180 result of Vector3.Angle into 180..360.
    /// </summary>
    public static float FullAngle(Vector3 angleVector, Vector3 reference, Vector3 perpendicularReference)
    {
        angleVector = angleVector.normalized;
        float angle = Vector3.Angle(angleVector, reference);
        float dot = Vector3.Dot(angleVector, perpendicularReference);
        if (dot < 0)
        {
            return 360 - angle;
        }
        else
        {
            return angle;
        }
    }

    /// <summary>
    /// The v coordinate is flipped because GetPixelBilinear counts v from the bottom of the
    /// texture, so the rectangle's smallest y reads the texture's top row.
    /// </summary>
    public static Color ReadTexture(Vector2 position, Rect rectangle, Texture2D image)
    {
        position = TransformToBoundsSpace(position, rectangle);
        return image.GetPixelBilinear(position.x, 1 - position.y);
    }

    /// <summary>
    /// Wraps the sum into [0, max). Example: val=1, sum=-3, max=5 gives -2 % 5 = -2, which becomes
    /// 3. A max of 0 throws DivideByZeroException.
    /// </summary>
    public static int CyclicAdd(int val, int sum, int max)
    {
        val += sum;
        val %= max;
        if (val < 0) val = max + val;
        return val;
    }

    /// <summary>
    /// Float version of the same wrap. Here a max of 0 gives NaN rather than throwing.
    /// </summary>
    public static float CyclicAdd(float val, float sum, float max)
    {
        val += sum;
        val %= max;
        if (val < 0) val = max + val;
        return val;
    }

    private static GUISkin _empty = null;

    /// <summary>
    /// Moves through the values in the order Enum.GetValues returns them and wraps at both ends.
    /// The result is a boxed Enum that the caller must cast back.
    /// </summary>
    public static Enum CycleEnum(this Enum val,int inc)
    {
        Array arr = Enum.GetValues(val.GetType());
        int index = Array.IndexOf(arr, val);
        index = CyclicAdd(index, inc, arr.Length);
        return (Enum)arr.GetValue(index);
    }

    /// <summary>
    /// An immediate-mode row meant to be called from an OnGUI pass: the &lt; and &gt; buttons step
    /// the value by one with wraparound. The caller must store the returned value, because val is a
    /// copy.
    /// </summary>
    public static Enum PullDown(String title, Enum val)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(title, GUILayout.Width(Screen.width/6));

        if(GUILayout.Button("<"))
        {
            val = CycleEnum(val, -1);
        }

        GUILayout.Box(val.ToString(), GUILayout.Width(Screen.width/4.5f));

        if (GUILayout.Button(">"))
        {
            val = CycleEnum(val, +1);
        }
        GUILayout.EndHorizontal();
        return val;
    }

    /// <summary>
    /// Widths scale with Screen.width, and the readout shows the current value rounded to one
    /// decimal.
    /// </summary>
    public static float Slider(String title, float val, float min, float max)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(title, GUILayout.Width(Screen.width / 6));

        val = GUILayout.HorizontalSlider(val, min, max, GUILayout.Width(Screen.width / 5));

        GUILayout.Label((val).ToString("F1"));
        GUILayout.EndHorizontal();
        return val;
    }

    /// <summary>
    /// Built on first access as a copy of whatever GUI.skin is active then, and cached in _empty
    /// for all later calls. The scrollbar styles are set to none so scroll views using this skin
    /// draw no scrollbars.
    /// </summary>
    private static GUISkin emptySkin
    {
        get
        {
            if (_empty == null)
            {
                _empty = (GUISkin)UnityEngine.Object.Instantiate(GUI.skin);
                _empty.customStyles = new GUIStyle[3];

                _empty.customStyles[0] = new GUIStyle(GUIStyle.none);
                _empty.customStyles[0].name = "verticalscrollbardownbuttonthumb";

                _empty.customStyles[1] = new GUIStyle(GUIStyle.none);
                _empty.customStyles[1].name = "verticalscrollbardownbuttonupbutton";

                _empty.customStyles[2] = new GUIStyle(GUIStyle.none);
                _empty.customStyles[2].name = "verticalscrollbardownbuttonthumb";

                _empty.customStyles[2] = new GUIStyle(GUIStyle.none);
                _empty.customStyles[2].name = "verticalscrollbardownbuttondownbutton";

                _empty.verticalScrollbar = GUIStyle.none;
                _empty.verticalScrollbarThumb = GUIStyle.none;
                _empty.verticalScrollbarUpButton = GUIStyle.none;
                _empty.verticalScrollbarDownButton = GUIStyle.none;
            }
            return _empty;
        }
    }

    /// <summary>
    /// Draws the bar texture through a scroll view that crops it. pos is the visible window, shrunk
    /// by statPercentage (expected 0..1), and scrollPos moves the content by the same amount, so
    /// the texture stays fixed while part of it is hidden. Example: width 100, 0.3, right gives a
    /// 30-wide window at x+70 scrolled by 70, so only the right 30% shows.
    /// </summary>
    public static void SimpleStatBar(Rect bar, Texture barTexture, float statPercentage, DrainDirection dir)
    {
        Rect pos = bar;
        Vector2 scrollPos = Vector2.zero;

        switch (dir)
        {
            case DrainDirection.right:
                pos.x += pos.width * (1 - statPercentage);
                scrollPos.x += pos.width * (1 - statPercentage);
                pos.width *= statPercentage;
                break;
            case DrainDirection.left:
                pos.width *= statPercentage;
                break;
            case DrainDirection.down:
                pos.y += pos.height * (1 - statPercentage);
                scrollPos.y += pos.height * (1 - statPercentage);
                pos.height *= statPercentage;
                break;
            case DrainDirection.up:
                pos.height *= statPercentage;
                break;
        }

        // The content rect is local to the scroll view, so its origin must be (0,0) for the
        // texture to line up with the window.
        bar.x = 0;
        bar.y = 0;
        // The previous skin is saved here and restored after EndScrollView, so the scrollbar-free
        // skin applies only to this bar.
        GUISkin skin = GUI.skin;
        GUI.skin = emptySkin;

        if (dir == DrainDirection.down || dir == DrainDirection.left)
        {
            GUI.BeginScrollView(pos, scrollPos, bar);
        }
        else
        {
            GUI.BeginScrollView(pos, scrollPos, bar, GUIStyle.none, GUIStyle.none);
        }
        GUI.DrawTexture(bar, (Texture2D)barTexture);
        GUI.EndScrollView();
        GUI.skin = skin;
    }

    /// <summary>
    /// Checks _Color first, then _TintColor; clear is returned when the shader has neither.
    /// </summary>
    public static Color GetColor(Material m)
    {
        if (m.HasProperty("_Color"))
        {
            return m.GetColor("_Color");
        }
        if (m.HasProperty("_TintColor"))
        {
            return m.GetColor("_TintColor");
        }
        return Color.clear;
    }

    /// <summary>
    /// Uses the same property order as GetColor and does nothing when neither property exists.
    /// </summary>
    public static void SetColor(Material m, Color c)
    {
        if (m.HasProperty("_Color"))
        {
            m.SetColor("_Color", c);
        }
        else if (m.HasProperty("_TintColor"))
        {
            m.SetColor("_TintColor", c);
        }
    }

    /// <summary>
    /// Start and target colors are read once before the loop, and only alpha differs in the target.
    /// Each frame, every renderer is set to the blend at t.progress. Renderers destroyed during the
    /// fade are skipped through Unity's null check.
    /// </summary>
    public static IEnumerator MultiRendererFade(Renderer[] rens, float duration, float destinationAlpha)
    {

        Color[] src = new Color[rens.Length];
        Color[] tgt = new Color[rens.Length];

        for (int i = 0; i < rens.Length; i++)
        {
            src[i] = GetColor(rens[i].material);
            tgt[i] = GetColor(rens[i].material);
            tgt[i].a = destinationAlpha;
        }

        Timer t = new Timer(duration);

        while (t)
        {
            for (int i = 0; i < rens.Length; ++i)
            {
                if (rens[i])
                    SetColor(rens[i].material, Color.Lerp(src[i], tgt[i], t.progress));
            }
            yield return null;
        }
    }

    public static Coroutine LoadScene(string scene)
    {
        return Coroutines.Run(LoadSceneImpl(scene));
    }

    /// <summary>
    /// Polls once per frame until the scene can be loaded and only then calls LoadLevel.
    /// </summary>
    private static IEnumerator LoadSceneImpl(string scene)
    {
        while (!Application.CanStreamedLevelBeLoaded(scene))
        {
            yield return null;
        }
        Application.LoadLevel(scene);
    }

    public static Coroutine LoadScene(int scene)
    {
        return Coroutines.Run(LoadSceneImpl(scene));
    }

    private static IEnumerator LoadSceneImpl(int scene)
    {
        while (!Application.CanStreamedLevelBeLoaded(scene))
        {
            yield return null;
        }
        Application.LoadLevel(scene);
    }

    /// <summary>
    /// Sets t so that each call turns by about maxAngleSpeed*deltaTime degrees. Example: 90 degrees
    /// apart, 180 degrees per second and deltaTime 0.02 give t=0.04, a 3.6-degree step. When the
    /// remaining angle is smaller than the step, t exceeds 1 and Slerp clamps it to reach the
    /// target.
    /// </summary>
    public static Vector3 SlerpAngleSpeed(Vector3 from, Vector3 to, float maxAngleSpeed)
    {
        return Vector3.Slerp(from, to, Time.deltaTime * maxAngleSpeed / Vector3.Angle(from, to));
    }

    public static Quaternion SlerpAngleSpeed(Quaternion from, Quaternion to, float maxAngleSpeed)
    {
        return Quaternion.Slerp(from, to, Time.deltaTime * maxAngleSpeed / Quaternion.Angle(from, to));
    }

    /// <summary>
    /// Depth-first in pre-order: obj is checked before its children, and the first match down the
    /// first matching branch wins.
    /// </summary>
    public static GameObject FindTagged(GameObject obj, string name)
    {
        if (!obj) return null;

        if (obj.tag == name)
        {
            return obj;
        }

        foreach (Transform t in obj.transform)
        {
            GameObject found = FindTagged(t.gameObject, name);
            if (found)
            {
                return found;
            }
        }

        return null;
    }

    public static List<GameObject> FindAllTagged(GameObject obj, string name)
    {
        List<GameObject> list = new List<GameObject>();

        FindAllTagged(list, obj, name);

        return list;
    }

    /// <summary>
    /// Fills the shared list in the same pre-order as FindTagged, so parents come before their
    /// descendants.
    /// </summary>
    private static void FindAllTagged(List<GameObject> list, GameObject obj, string name)
    {
        if (!obj) return;

        if (obj.tag == name)
        {
            list.Add(obj);
        }

        foreach (Transform t in obj.transform)
        {
            FindAllTagged(list, t.gameObject, name);
        }

    }

    /// <summary>
    /// Same traversal as FindTagged but matches the object's name; duplicate names return the first
    /// one found in pre-order.
    /// </summary>
    public static GameObject Find(GameObject obj, string name)
    {
        if (!obj) return null;

        if (obj.name == name)
        {
            return obj;
        }

        foreach (Transform t in obj.transform)
        {
            GameObject found = Find(t.gameObject, name);
            if (found)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks t itself before walking up through its parents, and returns null once it passes the
    /// root.
    /// </summary>
    public static T GetComponentInParents<T>(this Transform t) where T : Component
    {
        if (t == null)
        {
            return null;
        }

        T c = t.GetComponent<T>();
        if (c != null)
        {
            return c;
        }

        return GetComponentInParents<T>(t.parent);
    }

    /// <summary>
    /// Compares against a layer number, not a mask bit; the search includes t itself.
    /// </summary>
    public static GameObject GetGameObjectWithLayerInParents(Transform t, int layerNumber)
    {
        if (t == null)
        {
            return null;
        }

        if (t.gameObject.layer == layerNumber)
        {
            return t.gameObject;
        }

        return GetGameObjectWithLayerInParents(t.parent, layerNumber);
    }

    /// <summary>
    /// Also returns true when obj is possibleParent itself.
    /// </summary>
    public static bool HasParent(Transform obj, Transform possibleParent)
    {
        for (Transform t = obj; t != null; t = t.parent)
        {
            if (t == possibleParent)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Crosses forward with -up, or with -forward when forward is nearly vertical, because the
    /// cross with -up would then be near zero. Example: forward=(0,0,1) gives right=(1,0,0) and
    /// up=(0,1,0). The outputs are not normalized.
    /// </summary>
    public static void ComputeOrthonormalBasis(Vector3 forward, out Vector3 up, out Vector3 right)
    {
        Vector3 upGuess = -Vector3.up;
        if (Mathf.Abs(forward.x) < 0.01f && Mathf.Abs(forward.z) < 0.01f)
        {
            upGuess = -Vector3.forward;
        }

        right = Vector3.Cross(forward, upGuess);
        up = Vector3.Cross(forward, right);
    }

    /// <summary>
    /// Only an exact zero or a NaN component fails, so tiny and infinite vectors still pass.
    /// </summary>
    public static bool IsNormalizable(this Vector3 v)
    {
        bool zero = v.x == 0 && v.y == 0 && v.z == 0;
        bool nan = float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
        return !zero && !nan;
    }

    public static Vector2 ToYPlane(Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static Vector3 CopyVector3(Vector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    /// <summary>
    /// Reversed bounds are swapped first. Example: v=5, min=10, max=0 becomes min 0 and max 10 and
    /// returns 5.
    /// </summary>
    public static int ClampInt(int v, int min, int max)
    {
        if (min > max)
        {
            min += max;
            max = min - max;
            min -= max;
        }
        return (v < min ?
            min : ((v > max ?
                max : v)));
    }
}
