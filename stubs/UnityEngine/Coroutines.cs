// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal object waitOn;
        internal Coroutines.Phase phase;
        internal float resumeAt;
        internal int frame;
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
            if (owner.m_destroyed || !owner.gameObject.active)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            all.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (System.Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { Finish(c); return; }
            object y = c.routine.Current;
            c.frame = Time.frameCount;
            c.phase = Phase.Update;
            c.waitOn = null;
            c.resumeAt = 0;
            if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
            else if (y is WaitForEndOfFrame) c.phase = Phase.EndOfFrame;
            else if (y is WaitForFixedUpdate) c.phase = Phase.Fixed;
            else if (y is Coroutine || y is WWW) c.waitOn = y;
            else if (y is IEnumerator) c.waitOn = Start(c.owner, (IEnumerator)y, null);
        }

        static void Finish(Coroutine c) { c.done = true; all.Remove(c); }

        static bool Ready(Coroutine c)
        {
            if (c.waitOn is Coroutine) return ((Coroutine)c.waitOn).done;
            if (c.waitOn is WWW) return ((WWW)c.waitOn).isDone;
            if (c.phase == Phase.EndOfFrame) return true;
            // A coroutine resumes only once Time.frameCount has risen past the frame it yielded
            // in. So one that yields WaitForFixedUpdate gets at most one of the fixed steps run
            // within a single Step, whereas Unity resumes it after every fixed step.
            return c.frame < Time.frameCount && Time.time >= c.resumeAt;
        }

        internal static void Resume(Phase phase)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done || !all.Contains(c)) continue;
                if (c.owner == null || !c.owner.gameObject.active) { Finish(c); continue; }
                if (c.phase != phase || !Ready(c)) continue;
                Advance(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in all.Where(c => c.owner == owner && c.method == method).ToArray()) Finish(c);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in all.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) Finish(c);
        }
    }
}
