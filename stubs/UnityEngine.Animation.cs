// Stand-in for Unity's animation module (UnityEngine: Animator, AnimatorStateInfo).
// The Animator keeps its parameters and, per layer, the current state and its time. There are no clips: a prefab
// builder declares states (length, loop), the animation events a state's clip would send (or that follow a trigger
// or bool after some seconds) and trigger/bool transitions; the Animator sends those events to its GameObject with
// SendMessage, as Unity does. Like Unity, it goes back to its default state with reset parameters when it is
// enabled again after being inactive (seen as a skipped frame), and a clone starts fresh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class State { public float length; public bool loop; }
        class Ev { public float time; public string function; public object parameter; }
        class Head { public string state; public float time; public bool fresh; }
        class Timer { public float left; public Ev ev; }
        class Run
        {
            public int owner, seen = int.MinValue;
            public List<Head> heads = new List<Head>();
            public List<Timer> timers = new List<Timer>();
            public Dictionary<string, bool> bools = new Dictionary<string, bool>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, int> ints = new Dictionary<string, int>();
        }

        const float Eps = 1e-4f; // float drift of summed frame steps
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        readonly Dictionary<string, State> states = new Dictionary<string, State>();
        readonly Dictionary<string, List<Ev>> events = new Dictionary<string, List<Ev>>();
        readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
        readonly List<string> layers = new List<string> { "Base Layer" };
        string defaultState;
        Run run;

        public float speed = 1f;

        // Host-facing (prefab builders).
        public Animator AddState(string state, float length, bool loop = false) { states[state] = new State { length = length, loop = loop }; return this; }
        public Animator AddEvent(string stateOrTrigger, float time, string function, object parameter = null)
        {
            if (!events.TryGetValue(stateOrTrigger, out var list)) events[stateOrTrigger] = list = new List<Ev>();
            list.Add(new Ev { time = time, function = function, parameter = parameter });
            list.Sort((a, b) => a.time.CompareTo(b.time));
            return this;
        }
        public Animator AddTransition(string triggerOrBool, string toState) { transitions[triggerOrBool] = toState; return this; }
        public Animator DefaultState(string state) { defaultState = state; return this; }
        public Animator AddLayer(string name) { layers.Add(name); return this; }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            hashNames[(int)h] = name;
            return (int)h;
        }

        Run R => run != null && run.owner == GetInstanceID() ? run : (run = new Run { owner = GetInstanceID() });

        void Sync()
        {
            if (!isActiveAndEnabled) return;
            var r = R;
            int f = Time.frameCount;
            if (r.seen < f - 1)
            {
                r.heads.Clear(); r.timers.Clear(); r.bools.Clear(); r.floats.Clear(); r.ints.Clear();
                if (defaultState != null) Enter(0, defaultState, 0f);
            }
            r.seen = f;
        }

        Head HeadAt(int layer)
        {
            var heads = R.heads;
            if (layer < 0) layer = 0;
            while (heads.Count <= layer) heads.Add(new Head());
            return heads[layer];
        }

        float Length(string state) => state != null && states.TryGetValue(state, out var s) ? s.length : 0f;

        void Enter(int layer, string state, float normalizedTime)
        {
            var h = HeadAt(layer);
            h.state = state; h.time = normalizedTime * Length(state); h.fresh = true;
        }

        void Fire(string name, bool trigger)
        {
            var r = R;
            if (!states.ContainsKey(name) && events.TryGetValue(name, out var list))
                foreach (var ev in list) r.timers.Add(new Timer { left = ev.time, ev = ev });
            if (transitions.TryGetValue(name, out var to))
            {
                // The new state is entered at once and always on layer 0, so state info read right
                // after SetTrigger or SetBool already shows it; in Unity the transition starts
                // only at the Animator's next update, so such a read still shows the old state.
                Enter(0, to, 0f);
                if (trigger) r.bools[name] = false;
            }
        }

        public void SetBool(string name, bool value)
        {
            Sync();
            var r = R;
            r.bools.TryGetValue(name, out bool old);
            r.bools[name] = value;
            if (value && !old) Fire(name, false);
        }
        public void SetFloat(string name, float value) { Sync(); R.floats[name] = value; }
        public void SetInteger(string name, int value) { Sync(); R.ints[name] = value; }
        public void SetTrigger(string name) { Sync(); R.bools[name] = true; Fire(name, true); }
        /// <summary>
        /// An id resolves only if StringToHash produced it earlier in this process, and otherwise
        /// the call does nothing; Unity matches the id against the controller's parameter hashes
        /// directly.
        /// </summary>
        public void SetTrigger(int id) { if (hashNames.TryGetValue(id, out var name)) SetTrigger(name); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Sync();
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (HeadAt(layer).state == stateName) return;
                normalizedTime = 0f;
            }
            Enter(layer, stateName, normalizedTime);
        }

        public int GetLayerIndex(string layerName) => layers.IndexOf(layerName);
        public string CurrentStateName { get { Sync(); return HeadAt(0).state; } } // host-facing: for the host's screen

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            var h = HeadAt(layerIndex);
            float len = Length(h.state);
            return new AnimatorStateInfo(h.state, len, len > 0f ? h.time / len : 0f);
        }

        public void Update(float deltaTime) { Sync(); Step(deltaTime); }

        protected internal override void StandInTick(float dt) { Sync(); Step(dt); }

        void Step(float dt)
        {
            var r = R;
            float d = dt * speed;
            var fire = new List<Ev>();
            foreach (var t in r.timers.ToArray())
            {
                t.left -= d;
                if (t.left <= Eps) { fire.Add(t.ev); r.timers.Remove(t); }
            }
            foreach (var h in r.heads)
            {
                if (h.state == null) continue;
                float prev = h.time;
                bool fresh = h.fresh;
                h.time += d; h.fresh = false;
                if (!events.TryGetValue(h.state, out var list)) continue;
                float len = Length(h.state);
                bool loop = len > 0f && states[h.state].loop;
                int k0 = loop ? Math.Max(0, (int)Math.Floor((prev - Eps) / len)) : 0, k1 = loop ? (int)Math.Floor((h.time + Eps) / len) : 0;
                for (int k = k0; k <= k1; k++)
                    foreach (var ev in list)
                    {
                        float at = k * len + ev.time;
                        if ((fresh ? at >= prev : at > prev + Eps) && at <= h.time + Eps) fire.Add(ev);
                    }
            }
            foreach (var ev in fire)
            {
                if (!this) break;
                // A missing receiver stays silent here, while Unity logs an error when no
                // component on the object handles an animation event.
                gameObject.SendMessage(ev.function, ev.parameter, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        public float length { get; }
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string name, float length, float normalizedTime) { this.name = name; this.length = length; this.normalizedTime = normalizedTime; }
    }
}
