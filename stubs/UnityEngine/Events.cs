// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent ones
// (a target object and a method name, as a scene wires them; a clone points them at its copies).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase : ICloneableState
    {
        internal List<(Object target, string method, object[] args)> persistent = new List<(Object, string, object[])>();

        // Host side: a listener as the scene's inspector wires it, with fixed arguments or none
        // (then the event's own argument is passed on).
        public void AddPersistentListener(Object target, string method, params object[] args) => persistent.Add((target, method, args));

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var (target, method, args) in persistent.ToList())
                if (target) Engine.Call(target, method, args.Length > 0 ? args : eventArgs);
        }

        object ICloneableState.CloneState(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => ((Object)remap(p.target), p.method, p.args)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke()
        {
            InvokePersistent(null);
            calls?.Invoke();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            calls?.Invoke(arg0);
        }
    }
}
