// Stand-in for UnityEngine (Unity 4 engine): Animator with a small state machine;
// state time advances with Time, transitions are taken once a frame and take no time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial struct AnimatorStateInfo
    {
        internal int m_Name;
        internal float m_Time, m_Length;

        public int nameHash => m_Name;
    }

    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        string m_State;
        float m_StateTime, m_Last;
        int m_Id;

        // The stand-in's state machine (Unity keeps it in the controller asset): states, "name [seconds] [child ...]" (1 second by
        // default; the first is the entry state; the children, paths under the object, are active only while the state plays, as
        // a clip would switch them), and transitions, "from > to : condition, ...", from "*" meaning any other state, tried
        // in that order. A condition is "p" (trigger or bool set), "!p", "p=1", "p!=1", "p>1", "p<1", or "exit [normalized time]"
        // (the state has played that far; 1 by default). Triggers are used up by the transition that names them.
        public string[] states = new string[0];
        public string[] transitions = new string[0];

        // CRC-32 of the UTF-8 name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        float Get(string name) => m_Params.TryGetValue(name, out var v) ? v : 0f;
        void Set(string name, float value) { Advance(); m_Params[name] = value; }

        public void SetTrigger(string name) { m_Triggers.Add(name); Set(name, 1f); }
        public void SetBool(string name, bool value) => Set(name, value ? 1f : 0f);
        public void SetInteger(string name, int value) => Set(name, value);
        public bool GetBool(string name) => Get(name) != 0f;
        public int GetInteger(string name) => (int)Get(name);

        public bool IsInTransition(int layerIndex) { Advance(); return false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            if (m_State == null) return default;
            float len = Length(m_State);
            return new AnimatorStateInfo { m_Name = StringToHash("Base Layer." + m_State), m_Time = m_StateTime / len, m_Length = len };
        }

        string[] Line(string state)
        {
            foreach (var line in states)
            {
                var p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length > 0 && p[0] == state) return p;
            }
            return new string[0];
        }

        float Length(string state)
        {
            var p = Line(state);
            return p.Length > 1 && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) && s > 0f ? s : 1f;
        }

        void Enter(string state)
        {
            foreach (var name in new[] { m_State, state })
                if (name != null)
                    foreach (var child in Line(name).Skip(1))
                        if (!float.TryParse(child, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                            transform.Find(child)?.gameObject.SetActive(name == state);
            m_State = state;
        }

        // Advances the state to Time.time; a new frame may take transitions. A clone starts over.
        void Advance()
        {
            if (states == null || states.Length == 0) return;
            float now = Time.time;
            if (m_Id != GetInstanceID() || m_State == null)
            {
                m_Id = GetInstanceID();
                m_State = null;
                Enter(states[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries)[0]);
                m_StateTime = 0f;
            }
            else if (now == m_Last) return;
            else if (enabled && gameObject.activeInHierarchy) m_StateTime += now - m_Last;
            m_Last = now;
            if (!enabled || !gameObject.activeInHierarchy) return;
            for (int n = 0; n < 8 && Transition(); n++) { }
        }

        bool Transition()
        {
            for (int pass = 0; pass < 2; pass++)
                foreach (var line in transitions)
                {
                    int gt = line.IndexOf('>'), colon = line.IndexOf(':');
                    if (gt < 0) continue;
                    string from = line.Substring(0, gt).Trim();
                    string to = (colon < 0 ? line.Substring(gt + 1) : line.Substring(gt + 1, colon - gt - 1)).Trim();
                    if (pass == 0 ? from != "*" || to == m_State : from != m_State) continue;
                    var conditions = colon < 0 ? new string[0] : line.Substring(colon + 1).Split(',');
                    float exit = -1f;
                    bool ok = true;
                    foreach (var raw in conditions)
                    {
                        var cond = raw.Trim();
                        if (cond.StartsWith("exit"))
                        {
                            var rest = cond.Substring(4).Trim();
                            exit = rest.Length > 0 ? float.Parse(rest, CultureInfo.InvariantCulture) : 1f;
                            ok &= m_StateTime >= exit * Length(m_State);
                        }
                        else ok &= Holds(cond);
                    }
                    if (!ok) continue;
                    foreach (var raw in conditions) if (m_Triggers.Contains(raw.Trim())) m_Params[raw.Trim()] = 0f;
                    m_StateTime = exit >= 0f ? m_StateTime - exit * Length(m_State) : 0f;
                    Enter(to);
                    return true;
                }
            return false;
        }

        bool Holds(string cond)
        {
            if (cond.Length == 0) return true;
            if (cond[0] == '!') return Get(cond.Substring(1).Trim()) == 0f;
            foreach (var op in new[] { "!=", "=", ">", "<" })
            {
                int i = cond.IndexOf(op, StringComparison.Ordinal);
                if (i < 0) continue;
                float a = Get(cond.Substring(0, i).Trim()), b = float.Parse(cond.Substring(i + op.Length), CultureInfo.InvariantCulture);
                return op == "!=" ? a != b : op == "=" ? a == b : op == ">" ? a > b : a < b;
            }
            return Get(cond) != 0f;
        }
    }
}
