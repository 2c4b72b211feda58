// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners, and the persistent calls that scene files set.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listener list shared by the UnityEvent forms; Copy gives a clone its own list (prefab vs. Instantiate).</summary>
    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();
        List<(Object target, System.Reflection.MethodInfo method, object[] args)> calls = new List<(Object, System.Reflection.MethodInfo, object[])>();
        public void RemoveAllListeners() { listeners.Clear(); }
        /// <summary>A call set in a scene file: its target and object arguments are remapped when the object is instantiated; null args pass the event's own argument.</summary>
        public void AddPersistentListener(Object target, System.Reflection.MethodInfo method, object[] args) { calls.Add((target, method, args)); }
        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var c in calls.ToArray())
            {
                try { c.method.Invoke(c.target, c.args ?? eventArgs); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>(listeners);
            copy.calls = new List<(Object, System.Reflection.MethodInfo, object[])>(calls);
            return copy;
        }
        internal void Remap(Dictionary<Object, Object> map)
        {
            for (int i = 0; i < calls.Count; i++)
            {
                var c = calls[i];
                calls[i] = (c.target != null && map.TryGetValue(c.target, out Object n) ? n : c.target, c.method,
                    c.args == null ? null : Array.ConvertAll(c.args, a => a is Object o && map.TryGetValue(o, out Object m) ? m : a));
            }
        }
        /// <summary>Gives every UnityEvent field of a cloned component its own copy (called from CloneComponent).</summary>
        internal static void CopyFields(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.GetValue(target) is UnityEventBase e) f.SetValue(target, e.Copy());
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}
