// A stand-in for the Unity engine, not the engine: only the members that the game's scripts, the
// example and the tests call, so that the scripts build and run outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            return Instantiate(original, Root(original).transform.position, Quaternion.identity, parent);
        }

        // Copies the original's GameObject with its components and children, points the references
        // inside the copy at the copies, then calls Awake on the copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(Root(original), copies);
            foreach (Object o in copies.Values)
            {
                foreach (FieldInfo field in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(o) is Object value && copies.ContainsKey(value))
                        field.SetValue(o, copies[value]);
                }
            }
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            // Awake goes to every copy, inactive ones included, whereas Unity skips inactive
            // objects; nothing here ever calls Start.
            foreach (GameObject g in copies.Values.OfType<GameObject>())
                g.SendMessage("Awake");
            return (T)copies[original];
        }

        static GameObject Root(Object o)
        {
            return o as GameObject ?? ((Component)o).gameObject;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            // MemberwiseClone leaves lists and arrays shared with the original, and only fields
            // holding an Object directly are redirected; Unity's Instantiate copies serialized
            // lists and arrays too.
            GameObject copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            copy.components = new List<Component>();
            foreach (Component c in original.components)
            {
                Component component = (Component)c.MemberwiseClone();
                component.gameObject = copy;
                copy.components.Add(component);
                copies[c] = component;
            }
            copy.transform = (Transform)copies[original.transform];
            copy.transform.children = new List<Transform>();
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = null)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public void SendMessage(string methodName)
        {
            // A component without the method is skipped silently; Unity's SendMessage by default
            // logs an error when no component receives it.
            foreach (Component component in components.ToArray())
                Call(component, methodName);
        }

        static void Call(Component component, string methodName)
        {
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        /// <summary>
        /// A plain world position: children do not move with their parent and nothing is kept
        /// relative to it, unlike Unity's Transform.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        internal List<Transform> children = new List<Transform>();

        public void SetParent(Transform parent)
        {
            if (this.parent)
                this.parent.children.Remove(this);
            this.parent = parent;
            if (parent)
                parent.children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }
        public override string ToString() { return $"({x:F2}, {y:F2})"; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator /(Vector3 v, float d) { return new Vector3(v.x / d, v.y / d, v.z / d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }

    public class HideInInspector : Attribute
    {
    }

    // Kept in a file beside the program, so that what is saved outlives the run.
    public static class PlayerPrefs
    {
        static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> Load()
        {
            Dictionary<string, int> prefs = new Dictionary<string, int>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                    prefs[line.Split('=')[0]] = int.Parse(line.Split('=')[1]);
            return prefs;
        }

        public static int GetInt(string key)
        {
            return Load().TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            // The file is rewritten at once, while Unity keeps the value in memory until
            // PlayerPrefs.Save or quitting writes it.
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}
