// Stand-in for UnityEngine (Unity engine): Behaviour and MonoBehaviour (enabled flag, coroutine API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        // Lifecycle state, kept by Engine.
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                Engine.Sync(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        /// <summary>Starts the method of that name (a coroutine method of this behaviour), with the one argument if given.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            int parameters = value == null ? 0 : 1;
            MethodInfo method = null;
            for (Type t = GetType(); t != null && method == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length == parameters && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                    {
                        method = m;
                        break;
                    }
                }
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, value == null ? null : new[] { value }, null);
            return StartCoroutine(routine, methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }

        /// <summary>Stops only the coroutines started by that name.</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.methodName == methodName)
                {
                    co.Stop();
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
            {
                routine.Stop();
            }
        }

        /// <summary>
        /// Internal in this stub, so game scripts cannot call it; in Unity,
        /// MonoBehaviour.StopAllCoroutines is public.
        /// </summary>
        internal void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Stop();
            }
        }
    }
}
