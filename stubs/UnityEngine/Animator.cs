// Stand-in for Unity's Animator. The animation assets are missing art, so the host gives an
// animator a blank placeholder controller: its entry state and, per trigger or parameter
// value, the state it moves to, each state with a length. Without a controller an animator
// has no state, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    // Host side: the placeholder controller.
    public class PlaceholderController : RuntimeAnimatorController
    {
        internal readonly string entry;
        internal readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
        internal readonly List<(string from, string parameter, object value, string to)> transitions = new List<(string, string, object, string)>();
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public PlaceholderController(string entry, float length = 1f) { this.entry = entry; lengths[entry] = length; }

        public PlaceholderController State(string name, float length) { lengths[name] = length; return this; }

        // From any state (or from `from`) to `to` when the trigger is set, or the parameter has the value.
        public PlaceholderController On(string parameter, string to, object value = null, string from = null, float length = 1f)
        {
            if (!lengths.ContainsKey(to)) lengths[to] = length;
            transitions.Add((from, parameter, value, to));
            return this;
        }

        // From `from` to `to` once `from` has played through.
        public PlaceholderController Then(string from, string to, float length = 1f) => On(null, to, null, from, length);

        public PlaceholderController With(StateMachineBehaviour behaviour) { behaviours.Add(behaviour); return this; }

        // An animation event: when `state` plays past the normalized time `at`, the function is sent
        // to the animator's object (SendMessage), as a clip's AnimationEvent is.
        public PlaceholderController Event(string state, string function, float at = 1f) { events.Add((state, at, function)); return this; }
        internal readonly List<(string state, float at, string function)> events = new List<(string, float, string)>();
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => this.name != null && (this.name == name || this.name.EndsWith("." + name));
    }

    public class Animator : Behaviour, IEngineComponent
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state;
        float timeInState;

        PlaceholderController Controller => runtimeAnimatorController as PlaceholderController;

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (Controller == null || state == null) return default;
            var length = Controller.lengths.TryGetValue(state, out var l) ? l : 1f;
            return new AnimatorStateInfo { name = state, length = length, normalizedTime = length <= 0 ? 1f : timeInState / length };
        }

        void Enter()
        {
            parameters.Clear(); triggers.Clear();
            state = Controller?.entry;
            timeInState = 0;
            if (Controller != null)
                foreach (var b in Controller.behaviours) b.OnStateMachineEnter(this, 0);
        }

        void Step(float dt)
        {
            if (destroyed || !isActiveAndEnabled || Controller == null) return;
            if (state == null) Enter();
            var before = timeInState;
            timeInState += dt * speed;
            var info = GetCurrentAnimatorStateInfo(0);
            foreach (var e in Controller.events.Where(e => e.state == state).ToList())
                if (before < e.at * info.length && info.normalizedTime >= e.at) gameObject.SendMessage(e.function);
            foreach (var t in Controller.transitions)
            {
                if (t.from != null && t.from != state || t.to == state && t.parameter == null) continue;
                bool fire = t.parameter == null ? info.normalizedTime >= 1f
                    : t.value == null ? triggers.Contains(t.parameter)
                    : parameters.TryGetValue(t.parameter, out var v) && Equals(v, t.value) && t.to != state;
                if (!fire) continue;
                if (t.parameter != null && t.value == null) triggers.Remove(t.parameter);
                state = t.to;
                timeInState = 0;
                break;
            }
        }

        void IEngineComponent.OnActivate()
        {
            Enter();
            if (!Engine.frameSteps.Contains(Step)) Engine.frameSteps.Add(Step);
        }
        void IEngineComponent.OnRemove() => Engine.frameSteps.Remove(Step);
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }
}
