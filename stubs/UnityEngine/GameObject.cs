// Part of the stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;          // meaningful on root objects; children follow their root
        string _tag = "Untagged";
        readonly Transform _transform;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            if (components != null)
                foreach (Type t in components) if (t != null && typeof(RectTransform).IsAssignableFrom(t)) rect = true;
            Engine.s_constructingFor = this;
            _transform = rect ? new RectTransform() : new Transform();
            Engine.s_constructingFor = null;
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.RegisterGameObject(this);
            Engine.RegisterComponent(_transform);
            if (components != null)
                foreach (Type t in components)
                    if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => _transform;
        /// <summary>
        /// Any string is accepted here, with null turned into "Untagged", unlike Unity, which
        /// throws for a tag missing from the project's tag list; CompareTag is likewise a plain
        /// string comparison.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public bool CompareTag(string t) => _tag == t;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed) return false;
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }
        internal SceneData SceneOf => _transform.root._gameObject._scene;

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            var subtree = new List<(GameObject go, bool was)>();
            Collect(this, subtree);
            _activeSelf = value;
            foreach (var (go, was) in subtree)
                if (go.activeInHierarchy != was)
                    foreach (Component c in go._components.ToArray()) Engine.Refresh(c);
        }
        static void Collect(GameObject go, List<(GameObject, bool)> list)
        {
            list.Add((go, go.activeInHierarchy));
            foreach (Transform c in go._transform._children.ToArray()) Collect(c._gameObject, list);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return _transform;
            Engine.s_constructingFor = this;
            Component c;
            // Any component type is added without the duplicate check Unity makes for types such
            // as Rigidbody, where a second one is refused and null is returned.
            try { c = (Component)Activator.CreateInstance(type, nonPublic: true); }
            finally { Engine.s_constructingFor = null; }
            c._gameObject = this;
            _components.Add(c);
            Engine.RegisterComponent(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components) if (c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.s_gameObjects)
                if (!go._destroyed && go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        internal void SendPhysicsMessage(string method, object arg)
        {
            if (_destroyed || !activeInHierarchy) return;
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) Engine.Send(mb, method, arg);
        }
    }
}
