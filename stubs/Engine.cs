// Stand-in for the game engine (UnityEngine): objects, components, lifecycle calls, coroutines and
// the frame loop, on the loop's own clock. The host builds the scene and calls Engine.Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float deltaTime = 1f / 30f;
        public static float time;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void NewScene()
        {
            time = 0;
            behaviours.Clear();
            coroutines.Clear();
        }

        // Runs frames for the given seconds of the loop's clock: Start once before a behaviour's
        // first frame, then the coroutines and tweens.
        public static void Run(float seconds)
        {
            for (float end = time + seconds; time < end;)
            {
                time += deltaTime;
                foreach (var b in behaviours.Where(b => !b.started && b.gameObject.activeSelf).ToList())
                {
                    b.started = true;
                    b.Call("Start");
                }
                // No Update is ever called here, unlike Unity, which calls it on each active
                // behaviour every frame.
                foreach (var c in coroutines.ToList()) c.Step();
                coroutines.RemoveAll(c => c.done);
            }
        }

        // Sets a serialized field, private ones too, as the scene loader does.
        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        internal static void Add(MonoBehaviour b) { behaviours.Add(b); }

        // A destroyed object's behaviours leave the frame loop.
        internal static void Destroy(GameObject obj) { behaviours.RemoveAll(b => b.gameObject == obj); }

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class Coroutine
    {
        readonly IEnumerator routine;
        Func<bool> waiting;
        internal bool done;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        internal void Step()
        {
            if (done || (waiting != null && waiting())) return;
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            object current = routine.Current;
            float until = Engine.time + ((current as WaitForSeconds)?.seconds ?? 0);
            waiting = current switch
            {
                WaitForSeconds _ => () => Engine.time < until,
                WaitUntil w => () => !w.predicate(),
                Coroutine c => () => !c.done,
                WWW w => () => !w.isDone,
                _ => null // null waits one frame
            };
        }
    }

    public class Object
    {
        /// <summary>
        /// Does nothing in this stub; in Unity the object survives the next scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        /// <summary>
        /// Casts to GameObject, so destroying a component throws here. Removal is also immediate
        /// and calls no OnDestroy, whereas Unity destroys components too, after the current frame.
        /// </summary>
        public static void Destroy(Object obj) { Engine.Destroy((GameObject)obj); }
    }

    public class GameObject : Object
    {
        public string name;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform = new Transform();
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.Add(b);
                // Awake runs even on an inactive object here; Unity delays it until the object
                // first becomes active.
                b.Call("Awake");
                if (activeSelf) b.Call("OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public void SetActive(bool value)
        {
            if (value == activeSelf) return;
            activeSelf = value;
            SendMessage(value ? "OnEnable" : "OnDisable", null);
        }

        // Calls the named method, private ones too, on each component.
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToList()) c.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal void Call(string methodName, object value = null)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Coroutines here are not tied to their behaviour and keep running after its object is
        /// deactivated or destroyed, unlike Unity.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(routine); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 position;
        public Vector3 eulerAngles;
    }
}
