// Stand-in for the Unity engine (version 4 API): the scene's objects, their components and the
// frame loop, with only the members that the game's scripts call and that the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();

        public static void DestroyImmediate(Object o)
        {
            // Only a GameObject can be passed: a component throws InvalidCastException here,
            // whereas Unity destroys just that component.
            var g = (GameObject)o;
            g.destroyed = true;
            Engine.Scene.Remove(g);
            foreach (var c in g.components) c.destroyed = true;
            foreach (var t in g.transform.children) DestroyImmediate(t.gameObject);
        }

        // Copies a GameObject with its children and components; references inside the copy are
        // pointed at the copy's own parts, then the copy joins the scene and is woken.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy((GameObject)original, map);
            foreach (var o in map.Values)
                for (var t = o.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(o, Map(f.GetValue(o), map));
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Scene.AddRange(map.Values.OfType<GameObject>());
            foreach (var c in map.Values.OfType<Component>()) c.Send("Awake");
            return copy;
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)g.MemberwiseClone();
            map[g] = copy;
            foreach (var c in g.components) map[c] = (Object)c.MemberwiseClone();
            foreach (var t in g.transform.children) Copy(t.gameObject, map);
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.GetValueOrDefault(o, o);
            if (value is not IList) return value;
            var list = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType(), value);
            for (int i = 0; i < list.Count; i++) list[i] = Map(list[i], map);
            return list;
        }
    }

    public class GameObject : Object
    {
        public string tag;
        public bool activeSelf = true;
        public List<Component> components = new();
        public Transform transform;

        // A child of an object outside the scene, such as a prefab's, stays outside it too.
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (parent)
            {
                transform.parent = parent.transform;
                parent.transform.children.Add(transform);
            }
            if (!parent || Engine.Scene.Contains(parent)) Engine.Scene.Add(this);
        }

        public static GameObject Find(string name) => Engine.Scene.FirstOrDefault(g => g.activeSelf && g.name == name);

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (Engine.Scene.Contains(this)) c.Send("Awake");
            return c;
        }

        public void SendMessage(string message, object value)
        {
            // A message that no component has a method for is skipped silently here, while Unity's
            // SendMessage by default logs an error when nothing receives it.
            foreach (var c in components.ToList()) c.Send(message, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Animation animation => GetComponent<Animation>();

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Calls a message by name, private methods included, as the engine does.
        internal void Send(string message, params object[] args)
        {
            if (destroyed || !gameObject.activeSelf) return;
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        public Transform parent;
        public List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;

        // Points z at the target with no roll, y kept up.
        public void LookAt(Transform target)
        {
            var d = target.position - position;
            rotation = Quaternion.Euler(-Mathf.Asin(d.y / d.magnitude) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        }
    }

    // A plain unit-mass body: no gravity and no collision solving.
    public class Rigidbody : Component
    {
        public Vector3 velocity, centerOfMass;
        public float drag;
        Vector3 spin, force, torque;

        public void AddForce(Vector3 f) => force += f;
        public void AddRelativeForce(Vector3 f) => force += transform.rotation * f;
        public void AddRelativeTorque(Vector3 t) => torque += transform.rotation * t;
        public void AddRelativeTorque(float x, float y, float z) => AddRelativeTorque(new Vector3(x, y, z));

        // The physics step, sent by the frame loop after FixedUpdate; 0.05 is the engine's default
        // angular drag.
        void PhysicsStep()
        {
            float dt = Time.deltaTime;
            velocity = (velocity + force * dt) * Mathf.Clamp01(1 - drag * dt);
            spin = (spin + torque * dt) * (1 - 0.05f * dt);
            force = torque = default;
            transform.position += velocity * dt;
            if (spin.magnitude > 0) transform.rotation = Quaternion.AngleAxis(spin.magnitude * dt, spin) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    // No clip exists here: Play only starts playing.
    public class Animation : Behaviour
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class Texture : Object { }

    // What the host needs to drive the stand-in: the scene, the builders of the scenes by build
    // index, and the frames.
    public static class Engine
    {
        public static List<GameObject> Scene = new();
        public static Action[] Levels;
        public static bool HasQuit;
        internal static int Level = -1;

        public static void Load(int level)
        {
            foreach (var g in Scene.ToList()) Object.DestroyImmediate(g);
            Level = -1;
            Levels[level]();
        }

        // A frame with no physics step is one rendered faster than the physics rate.
        public static void Frame(bool physics = true)
        {
            foreach (var c in Live())
                if (!c.started && c.gameObject.activeSelf)
                {
                    c.started = true;
                    c.Send("Start");
                }
            foreach (var message in new[] { "FixedUpdate", "PhysicsStep", "Update", "LateUpdate" }.Skip(physics ? 0 : 2))
                foreach (var c in Live()) c.Send(message);
            GUI.screen.Clear();
            foreach (var c in Live()) c.Send("OnGUI");
            GUI.click = null;
            GUI.typed = null;
            Input.down.Clear();
            if (Level >= 0) Load(Level);
        }

        static List<Component> Live() => Scene.SelectMany(g => g.components).ToList();
    }

    public static class Application
    {
        public static void LoadLevel(int level) => Engine.Level = level;
        /// <summary>
        /// Only sets the flag; Engine.Frame does not check it, so just the host's loops stop,
        /// whereas Unity ends the player outside the editor.
        /// </summary>
        public static void Quit() => Engine.HasQuit = true;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s in every callback, unlike Unity, where deltaTime outside FixedUpdate is
        /// the real length of the last frame.
        /// </summary>
        public const float deltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing here; Unity draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
