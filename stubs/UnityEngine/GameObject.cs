// Stand-in for UnityEngine (Unity engine): GameObject, Component, Transform and RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        /// <summary>Kept across scene loads (DontDestroyOnLoad).</summary>
        internal bool kept;
        /// <summary>A prefab template (Resources.Register / Engine.MakePrefab): out of the scene.</summary>
        internal bool template;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.owner = this;
            components.Add(t);
            transform = t;
            Engine.Register(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.owner.activeFlag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>True for a prefab template and everything under it.</summary>
        internal bool isTemplate
        {
            get { return transform.root.owner.template; }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
            {
                return;
            }
            activeFlag = value;
            Engine.SyncTree(this);
        }

        //----------------------------------------------------------------------
        //  Components
        //----------------------------------------------------------------------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return BecomeRectTransform();
            }
            if (typeof(UI.Graphic).IsAssignableFrom(componentType))
            {
                BecomeRectTransform();
            }
            Component c = AddComponentRaw(componentType);
            Engine.Added(c);
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            Engine.Track(c);
            return c;
        }

        /// <summary>Unity turns the Transform into a RectTransform when a UI component asks for one.</summary>
        private RectTransform BecomeRectTransform()
        {
            if (transform is RectTransform existing)
            {
                return existing;
            }
            Transform old = transform;
            var rt = new RectTransform();
            rt.owner = this;
            rt.localPositionValue = old.localPositionValue;
            rt.localRotationValue = old.localRotationValue;
            rt.localScaleValue = old.localScaleValue;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            old.children.Clear();
            components[components.IndexOf(old)] = rt;
            old.destroyed = true;
            transform = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        internal T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Depth first, self included; inactive objects only with includeInactive.</summary>
        internal T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T found)
                {
                    list.Add(found);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.owner, includeInactive, list);
            }
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.owner.activeInHierarchy)
                {
                    continue;
                }
                T found = t.owner.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        //----------------------------------------------------------------------
        //  Find
        //----------------------------------------------------------------------

        /// <summary>An active scene object by name, or by a path of names "A/B" (B right under A).</summary>
        public static GameObject Find(string name)
        {
            // A path with a leading "/" finds nothing here, because the empty first part never
            // matches a parent. Unity reads a leading "/" as requiring the first named object to
            // have no parent, and finds it.
            string[] parts = name.Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i])
                    {
                        break;
                    }
                }
                if (i < 0)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
            set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        private Vector3 lossyScale
        {
            get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
        }

        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
            return new Vector3(SafeDivide(p.x, localScaleValue.x), SafeDivide(p.y, localScaleValue.y), SafeDivide(p.z, localScaleValue.z));
        }

        private static float SafeDivide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotationValue = localRotationValue * Quaternion.Euler(eulers);
        }

        //----------------------------------------------------------------------
        //  Hierarchy
        //----------------------------------------------------------------------

        public Transform parent
        {
            get { return parentTransform; }
        }

        internal Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentTransform)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Attach(parent, -1);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                localScaleValue = new Vector3(SafeDivide(worldScale.x, ps.x), SafeDivide(worldScale.y, ps.y), SafeDivide(worldScale.z, ps.z));
            }
            Engine.SyncTree(owner);
        }

        /// <summary>Relinks without touching local values or calling anything.</summary>
        internal void Attach(Transform parent, int index)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                if (index < 0 || index > parent.children.Count)
                {
                    parent.children.Add(this);
                }
                else
                {
                    parent.children.Insert(index, this);
                }
            }
        }

        private void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                Transform p = parentTransform;
                Attach(null, -1);
                Attach(p, Math.Max(0, index));
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>A child by name or by a path of names ("A/B/C"), inactive ones included.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>Anchors and pivot are taken as centred: the rect is sizeDelta around the origin.</summary>
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
