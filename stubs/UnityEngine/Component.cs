// Part of the stand-in for the Unity engine: Component, Behaviour, MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;     // Awake delivered
        internal bool _live;       // OnEnable delivered without a matching OnDisable
        internal bool _started;

        /// <summary>
        /// Unity warns when a MonoBehaviour is created with new and leaves it without an object,
        /// but here the component binds to Engine.s_constructingFor.
        /// </summary>
        public Component() { _gameObject = Engine.s_constructingFor; }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        internal override string GetName() => _gameObject != null ? _gameObject.name : "";
        internal override void SetName(string value) { if (_gameObject != null) _gameObject.name = value; }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        internal virtual bool IsEnabledSelf => true;
        // Engine-side hooks for the stand-in's own components (AudioSource, colliders...).
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.Refresh(this); }
        }
        internal override bool IsEnabledSelf => _enabled;
        public bool isActiveAndEnabled => !_destroyed && _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke() => Engine.CancelInvoke(this);

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal bool _done;
        internal int _waitFrame;          // may resume only in a later frame than this
        internal double _resumeTime;      // game time to resume at (WaitForSeconds)
        internal Coroutine _waitFor;      // nested coroutine to wait for
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

}
