/*
 * Routes events by key to delegates with up to four typed parameters, keeping one combined
 * delegate per key in router. Add calls check that a new handler has the same delegate type as
 * those already stored, then combine it in; remove calls subtract it and drop the key once no
 * handler remains. TriggerEvent packs its arguments into an object array and invokes each handler
 * through reflection. Keys marked persistent when a handler is added survive Cleanup, which clears
 * all others.
 */
using System;
using System.Collections.Generic;
namespace WEvent
{
    public class WEventSystem<TKey> : IWEventSystem<TKey>
    {
        /// <summary>
        /// Each value is a multicast delegate of one concrete Action type, or null right after a
        /// key is first registered.
        /// </summary>
        private Dictionary<TKey, Delegate> router = new Dictionary<TKey, Delegate>();
        /// <summary>
        /// Keys flagged persistent by any add for that key; Cleanup keeps them, and they leave this
        /// set only when their last handler is removed.
        /// </summary>
        private HashSet<TKey> persistents = new HashSet<TKey>();
        public Dictionary<TKey, Delegate> Router { get { return router; } }

        public bool Contains ( TKey key )
        {
            return router.ContainsKey(key);
        }

        public void Cleanup()
        {
            // Removing an entry invalidates the enumerator, so after each removal the scan
            // restarts from a fresh one, and persistent keys are passed over again on every
            // restart.
            var enumerator = router.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!persistents.Contains(enumerator.Current.Key))
                {
                    router.Remove(enumerator.Current.Key);
                    enumerator = router.GetEnumerator();
                }
            }
        }

        private void addSafe(TKey key, Delegate listener)
        {
            if (!router.ContainsKey(key))
            {
                // Registering null first lets the typed casts in AddEventListener combine with an
                // empty entry: (Action)null + handler yields handler alone.
                router.Add(key, null);
            }
            var current = router[key];
            // Handlers under one key must share a delegate type; for example, adding an
            // Action<int> where an Action<string> is stored throws here, before the stored
            // delegate changes.
            if (current != null && current.GetType() != listener.GetType())
            {
                throw new Exception(string.Format("Try to add not correct event {0}. Current type is {1}, adding type is {2}.", key, current.GetType().Name, listener.GetType().Name));
            }
        }

        private bool checkToRemove(TKey key, Delegate listener)
        {
            // An unknown key makes removal a silent no-op.
            if (!router.ContainsKey(key))
            {
                return false;
            }
            var current = router[key];
            if (current != null && current.GetType() != listener.GetType())
            {
                throw new Exception(string.Format("Remove listener {0} failed, Current type is {1}, adding type is {2}.", key, current.GetType().Name, listener.GetType().Name));
            }
            return true;
        }

        private void remove(TKey key)
        {
            // Only drops the entry once subtraction has left no handler, and then also forgets its
            // persistent flag.
            if (router.ContainsKey(key) && router[key] == null)
            {
                router.Remove(key);
                persistents.Remove(key);
            }
        }

        private void addEventListener(TKey key, Delegate listener, bool isPersistent = false)
        {
            addSafe(key, listener);
            // The flag is only ever set here, so a key added once as persistent stays persistent
            // even if later handlers are added without the flag.
            if (isPersistent)
            {
                persistents.Add(key);
            }
        }

        public void AddEventListener(TKey key, Action handler, bool isPersistent = false)
        {
            addEventListener(key, handler, isPersistent);
            router[key] = (Action)router[key] + handler;
        }

        public void AddEventListener<T1>(TKey key, Action<T1> handler, bool isPersistent = false)
        {
            addEventListener(key, handler, isPersistent);
            router[key] = (Action<T1>)router[key] + handler;
        }

        public void AddEventListener<T1, T2> ( TKey key, Action<T1,T2> handler, bool isPersistent = false)
        {
            addEventListener(key, handler, isPersistent);
            router[key] = (Action<T1,T2>)router[key] + handler;
        }

        public void AddEventListener<T1, T2, T3>(TKey key, Action<T1, T2, T3> handler, bool isPersistent = false)
        {
            addEventListener(key, handler, isPersistent);
            router[key] = (Action<T1, T2, T3>)router[key] + handler;
        }

        public void AddEventListener<T1, T2, T3, T4>(TKey key, Action<T1, T2, T3, T4> handler, bool isPersistent = false)
        {
            addEventListener(key, handler, isPersistent);
            router[key] = (Action<T1, T2, T3, T4>)router[key] + handler;
        }

        private void removeEventListener(TKey key, Delegate listener, Action removeContext)
        {
            // The subtraction is passed in as a lambda because only the public overload knows the
            // concrete delegate type needed for the cast.
            if (checkToRemove(key, listener))
            {
                removeContext();
                remove(key);
            }
        }

        public void RemoveEventListener(TKey key, Action handler)
        {
            removeEventListener(key, handler, () => {
                router[key] = (Action)router[key] - handler;
            });
        }

        public void RemoveEventListener<T1>(TKey key, Action<T1> handler)
        {
            removeEventListener(key, handler, () => {
                router[key] = (Action<T1>)router[key] - handler;
            });
        }

        public void RemoveEventListener<T1, T2> ( TKey key, Action<T1,T2> handler)
        {
            removeEventListener(key, handler, () => 
            {
                router[key] = (Action<T1, T2>)router[key] - handler;
            });
        }

        public void RemoveEventListener<T1, T2, T3> ( TKey key, Action<T1, T2, T3> handler )
        {
            removeEventListener(key, handler, () => 
            {
                router[key] = (Action<T1, T2, T3>)router[key] - handler;
            });
        }

        public void RemoveEventListener<T1, T2, T3, T4> ( TKey key, Action<T1, T2, T3, T4> handler )
        {
            removeEventListener(key, handler, () =>
            {
                router[key] = (Action<T1, T2, T3, T4>)router[key] - handler;
            });
        }

        public void triggerEventListener(TKey key, params object[] args)
        {
            Delegate listeners;
            // A key that was never added, or whose handlers were all removed, triggers nothing.
            if (!router.TryGetValue(key, out listeners))
            {
                return;
            }
            // Handlers run one by one in subscription order through MethodInfo.Invoke, so a
            // handler's own exception arrives wrapped in TargetInvocationException; a handler that
            // throws ends the loop, and later handlers for that event are not called.
            var delegates = listeners.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                try
                {
                    // Parameterless handlers receive null instead of args; otherwise args must
                    // match the handler's parameter count and types, or Invoke throws.
                    if (delegates[i].Method.GetParameters().Length == 0)
                    {
                        delegates[i].Method.Invoke(delegates[i].Target, null);
                    }
                    else
                    {
                        delegates[i].Method.Invoke(delegates[i].Target, args);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public void TriggerEvent ( TKey key )
        {
            // The cast makes args a null array, not an array holding one null.
            triggerEventListener(key, (System.Object[])null);
        }

        public void TriggerEvent<T1>( TKey key, T1 arg1 )
        {
            triggerEventListener(key, arg1);
        }

        public void TriggerEvent<T1, T2>( TKey key, T1 arg1, T2 arg2 )
        {
            triggerEventListener(key, arg1, arg2);
        }

        public void TriggerEvent<T1, T2, T3> ( TKey key, T1 arg1, T2 arg2, T3 arg3 )
        {
            triggerEventListener(key, arg1, arg2, arg3);
        }

        public void TriggerEvent<T1, T2, T3, T4> ( TKey key, T1 arg1, T2 arg2, T3 arg3, T4 arg4 )
        {
            triggerEventListener(key, arg1, arg2, arg3, arg4);
        }
    }

    /// <summary>
    /// Lists the public members of WEventSystem; its members carry no defaults, so isPersistent
    /// must be given when adding through this interface.
    /// </summary>
    interface IWEventSystem<TKey>
    {
        void Cleanup();
        bool Contains ( TKey key );
        void AddEventListener(TKey key, Action handler, bool isPersistent);
        void AddEventListener<T1>(TKey key, Action<T1> handler, bool isPersistent);
        void AddEventListener<T1, T2>(TKey key, Action<T1, T2> handler, bool isPersistent);
        void AddEventListener<T1, T2, T3>(TKey key, Action<T1, T2, T3> handler, bool isPersistent);
        void AddEventListener<T1, T2, T3, T4>(TKey key, Action<T1, T2, T3, T4> handler, bool isPersistent);

        void RemoveEventListener(TKey key, Action handler);
        void RemoveEventListener<T1>(TKey key, Action<T1> handler);
        void RemoveEventListener<T1, T2>(TKey key, Action<T1, T2> handler);
        void RemoveEventListener<T1, T2, T3>(TKey key, Action<T1, T2, T3> handler);
        void RemoveEventListener<T1, T2, T3, T4>(TKey key, Action<T1, T2, T3, T4> handler);

        void TriggerEvent(TKey key);
        void TriggerEvent<T1>(TKey key, T1 arg1);
        void TriggerEvent<T1, T2>(TKey key, T1 arg1, T2 arg2);
        void TriggerEvent<T1, T2, T3>(TKey key, T1 arg1, T2 arg2, T3 arg3);
        void TriggerEvent<T1, T2, T3, T4>(TKey key, T1 arg1, T2 arg2, T3 arg3, T4 arg4);
    }
}
