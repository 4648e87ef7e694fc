// Stand-in for UnityEngine (Unity engine): the engine loop (lifecycle calls, frames, destroy queue, scene loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine-internal API used by the player and the tests (not part of Unity).
    /// - SceneSetup(name) builds a scene's objects (false = unknown scene). It runs inside Build.
    /// - Build(action): while it runs, AddComponent / SetActive / Instantiate call no Awake or
    ///   OnEnable; when it returns, Awake then OnEnable run, component by component in creation
    ///   order, for the new components of active objects (as Unity's scene loading would), so
    ///   serialized fields can be set right after AddComponent.
    /// - Prefab templates: a GameObject given to Resources.Register(path, go) or to MakePrefab(go)
    ///   becomes a template with its whole tree: not in RootObjects, not found by GameObject.Find,
    ///   no lifecycle calls; Instantiate makes live copies. Build templates inside Build (or keep
    ///   them inactive until registered), else AddComponent on an active object calls Awake at once.
    /// - Frame() runs one 1/60 s frame: input advance, Start pass, Update, coroutines, LateUpdate,
    ///   audio/animator time, end of frame (destroy queue, then a pending scene load).
    /// - Reset() destroys everything (OnDisable/OnDestroy run) and clears input, time (FrameCount),
    ///   Resources registrations, the PlayerPrefs cache, pending loads, and seeds Random afresh
    ///   from the clock, as Unity does at each start.
    /// Also engine-internal: Input.SetKey/SetButton/SetAxis, Resources.Register.
    /// Script methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) are found
    /// by reflection; an exception in one is printed (as Unity logs it) and the frame goes on.
    /// </summary>
    public static class Engine
    {
        public static Func<string, bool> SceneSetup;
        public static int FrameCount;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();
        private static int building;
        private static string pendingScene;

        private const int AwakeCall = 0, OnEnableCall = 1, StartCall = 2, UpdateCall = 3, LateUpdateCall = 4, OnDisableCall = 5, OnDestroyCall = 6;
        /// <summary>
        /// Only these seven messages are looked up and sent; FixedUpdate, OnApplicationQuit and the
        /// other messages Unity would call on a script are never called here.
        /// </summary>
        private static readonly string[] methodNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };

        //----------------------------------------------------------------------
        //  Public (engine-internal) API
        //----------------------------------------------------------------------

        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                RunPendingAwake();
            }
        }

        /// <summary>Makes go (and its tree) a prefab template, out of the scene.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.transform.Attach(null, -1);
            go.template = true;
        }

        public static IEnumerable<GameObject> RootObjects()
        {
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent == null)
                {
                    yield return go;
                }
            }
        }

        public static void Frame()
        {
            FrameCount++;
            Input.Advance();

            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.started && b.enableCalled && !b.destroyed)
                {
                    b.started = true;
                    object result = Call(b, StartCall);
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.enableCalled && !b.destroyed)
                {
                    Call(b, UpdateCall);
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                co.Step();
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.enableCalled && !b.destroyed)
                {
                    Call(b, LateUpdateCall);
                }
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b is AudioSource source)
                {
                    source.Tick(Time.deltaTime);
                }
                else if (b is Animator animator)
                {
                    animator.Tick(Time.deltaTime);
                }
            }

            EndOfFrame();
        }

        public static void Reset()
        {
            building = 0;
            pendingScene = null;
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingAwake.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            FrameCount = 0;
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Random.InitState(Environment.TickCount);
        }

        //----------------------------------------------------------------------
        //  Registration and lifecycle
        //----------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        /// <summary>Live scene objects in creation order (templates left out).</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.isTemplate)
                {
                    yield return go;
                }
            }
        }

        internal static void Track(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
            }
        }

        /// <summary>A component was added by AddComponent.</summary>
        internal static void Added(Component c)
        {
            if (c is Behaviour b)
            {
                if (building > 0)
                {
                    pendingAwake.Add(b);
                }
                else
                {
                    Sync(b);
                }
            }
        }

        /// <summary>An object tree was made by Instantiate.</summary>
        internal static void Created(GameObject root)
        {
            if (building > 0)
            {
                foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>(true))
                {
                    pendingAwake.Add(b);
                }
            }
            else
            {
                SyncTree(root);
            }
        }

        private static void RunPendingAwake()
        {
            while (pendingAwake.Count > 0)
            {
                Behaviour[] pending = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (Behaviour b in pending)
                {
                    Sync(b);
                }
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (building > 0 || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Sync(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SyncTree(child.owner);
            }
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void Sync(Behaviour b)
        {
            if (building > 0 || b.destroyed || b.owner.isTemplate)
            {
                return;
            }
            bool active = b.owner.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, AwakeCall);
                if (b.destroyed)
                {
                    return;
                }
                active = b.owner.activeInHierarchy;
            }
            bool enable = active && b.awoken && b.enabledFlag;
            if (enable && !b.enableCalled)
            {
                b.enableCalled = true;
                Call(b, OnEnableCall);
            }
            else if (!enable && b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, OnDisableCall);
            }
            if (!active && b is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
        }

        private static object Call(Behaviour b, int which)
        {
            Type type = b.GetType();
            if (!methodCache.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[methodNames.Length];
                for (int i = 0; i < methodNames.Length; i++)
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && methods[i] == null; t = t.BaseType)
                    {
                        methods[i] = t.GetMethod(methodNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                }
                methodCache[type] = methods;
            }
            MethodInfo method = methods[which];
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        //----------------------------------------------------------------------
        //  Destroy and scene loading
        //----------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                delayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
            }
            else if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is Behaviour b)
                        {
                            Disable(b);
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is Behaviour b && b.awoken && !b.destroyed)
                        {
                            Call(b, OnDestroyCall);
                        }
                    }
                }
                go.transform.Attach(null, -1);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components)
                    {
                        Forget(c);
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken)
                    {
                        Call(b, OnDestroyCall);
                    }
                }
                c.owner.components.Remove(c);
                Forget(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.owner, tree);
            }
        }

        private static void Disable(Behaviour b)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, OnDisableCall);
            }
            if (b is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
            }
        }

        private static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Behaviour b)
            {
                behaviours.Remove(b);
                if (b is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                }
            }
        }

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        private static void EndOfFrame()
        {
            for (int i = 0; i < delayedDestroys.Count; i++)
            {
                if (Time.now + Time.Epsilon >= delayedDestroys[i].Value)
                {
                    ScheduleDestroy(delayedDestroys[i].Key, 0f);
                    delayedDestroys.RemoveAt(i);
                    i--;
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                // Roots that are not kept are destroyed before SceneSetup reports whether the name
                // is known, so an unknown name empties the scene and only then logs the error;
                // Unity checks the name when LoadScene is called and keeps the current scene.
                foreach (GameObject go in RootObjects())
                {
                    if (!go.kept)
                    {
                        DestroyNow(go);
                    }
                }
                bool known = false;
                Build(() => known = SceneSetup != null && SceneSetup(name));
                if (!known)
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                }
            }
        }
    }
}
