// Stand-in for the Unity engine: UnityEngine.Events (UnityAction and UnityEvent). Listeners bound to an engine
// Object are kept by Instantiate as Unity keeps persistent listeners; other runtime listeners are not copied.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<KeyValuePair<Delegate, object[]>> _calls = new List<KeyValuePair<Delegate, object[]>>();

        protected void Add(Delegate d) { if (d != null) _calls.Add(new KeyValuePair<Delegate, object[]>(d, null)); }
        protected void Remove(Delegate d) { _calls.RemoveAll(c => c.Key.Equals(d)); }
        // A listener's own exception leaves Invoke, as in Unity, not the reflection wrapper around it.
        protected void Fire(params object[] args)
        {
            foreach (var c in _calls.ToArray())
                try { c.Key.DynamicInvoke(c.Value ?? args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// A listener called with a fixed argument, as a persistent listener set in the editor.
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) { _calls.Add(new KeyValuePair<Delegate, object[]>(call, new object[] { argument })); }

        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy._calls = new List<KeyValuePair<Delegate, object[]>>();
            foreach (var c in _calls)
                if (c.Key.Target is Object)
                    copy._calls.Add(new KeyValuePair<Delegate, object[]>(Delegate.CreateDelegate(c.Key.GetType(), remap(c.Key.Target), c.Key.Method), c.Value));
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Fire(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Fire(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void Invoke(T0 arg0, T1 arg1) { Fire(arg0, arg1); }
    }
}
