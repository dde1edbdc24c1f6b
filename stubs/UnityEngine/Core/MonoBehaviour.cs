// Stand-in for UnityEngine (Unity 4 engine): MonoBehaviour (coroutines, Invoke, by-name calls).
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_live, m_started, m_startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.Pick(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Coroutines.Start(this, Engine.Call(this, m, value) as IEnumerator, methodName);
        }

        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.m_name == methodName);

        public void Invoke(string methodName, float time) => Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, -1f));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate));
        public void CancelInvoke(string methodName) => Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);
    }
}
