// Stand-in for UnityEngine (Unity 4 engine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public partial class WaitForEndOfFrame : YieldInstruction { }

    public partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_name;
        internal bool m_done;
        internal object m_wait;
        internal float m_until;
        internal int m_frame;
        internal Coroutine() { }
    }

    internal static partial class Coroutines
    {
        internal static readonly List<Coroutine> s_all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_name = name };
            s_all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in s_all) if (ReferenceEquals(c.m_owner, owner) && which(c)) c.m_done = true;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.m_routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.m_done) { c.m_done = true; return; }
            object y = c.m_routine.Current;
            if (y is IEnumerator nested) y = Start(c.m_owner, nested, null);
            if (y is WaitForSeconds w) c.m_until = Time.time + w.m_seconds;
            c.m_wait = y;
            c.m_frame = Time.frameCount;
        }

        /// <summary>Resumes the coroutines whose wait is over: after Update, or (endOfFrame) those waiting for the frame's end.</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (var c in s_all.ToArray())
            {
                if (c.m_done) continue;
                var go = c.m_owner.m_gameObject;
                if (c.m_owner.m_destroyed || go.m_destroyed || !go.activeInHierarchy) { c.m_done = true; continue; }
                bool later = Time.frameCount > c.m_frame;
                bool ready = endOfFrame ? c.m_wait is WaitForEndOfFrame : c.m_wait switch
                {
                    WaitForEndOfFrame _ => false,
                    WaitForSeconds _ => later && Time.time >= c.m_until,
                    Coroutine k => k.m_done,
                    WWW www => www.isDone,
                    _ => later,
                };
                if (ready) Advance(c);
            }
            s_all.RemoveAll(c => c.m_done);
        }
    }
}
