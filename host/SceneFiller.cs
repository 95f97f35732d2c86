// Fills what a scene file would hold for the game's components: each public or [SerializeField]
// field that is still empty gets the live scene object named after the field (or, for a manager
// type, its one live instance), else a blank placeholder: a child GameObject named after the field
// with that component, or a blank asset. Arrays, lists and strings are empty rather than null,
// as Unity's serializer leaves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SceneFiller
{
    static readonly Assembly Game = typeof(GameManager).Assembly;
    // Fields (object, field name) that a scene file leaves empty on purpose.
    public static readonly HashSet<(object, string)> KeepEmpty = new HashSet<(object, string)>();

    public static void FillScene()
    {
        var done = new HashSet<Component>();
        // Filling can add GameObjects whose new game components need filling too, so passes repeat
        // until one finds no component that is not yet in done; done.Add returning false keeps
        // each component to a single fill.
        for (bool more = true; more;)
        {
            more = false;
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>(true).Where(m => m.GetType().Assembly == Game && done.Add(m)).ToList())
            {
                Fill(mb, mb.transform, 0);
                more = true;
            }
        }
    }

    public static void FillTree(GameObject root)
    {
        // One pass over a single hierarchy, inactive objects included; Make uses it for a freshly
        // built prefab placeholder before handing it to the engine.
        foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.GetType().Assembly == Game)) Fill(mb, mb.transform, 0);
    }

    static void Fill(object target, Transform owner, int depth)
    {
        // Walks from the concrete type up its base types while they stay in the game assembly;
        // DeclaredOnly gives each level its own fields once, so an inherited private field is
        // still reached. Only writable fields that are public or [SerializeField], not
        // [NonSerialized] and not listed in KeepEmpty are rewritten.
        for (var t = target.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !KeepEmpty.Contains((target, f.Name)))
                    f.SetValue(target, Value(f.FieldType, f.Name, f.GetValue(target), owner, depth));
    }

    static object Value(Type type, string name, object current, Transform owner, int depth)
    {
        // A null string becomes empty; a set string is kept.
        if (type == typeof(string)) return current ?? "";
        // The comparison uses Unity's equality, so a destroyed object also counts as empty and is
        // replaced. A depth above zero means an array, list or nested data element, which is made
        // as an unparented asset.
        if (typeof(Object).IsAssignableFrom(type)) return current as Object != null ? current : Make(type, name, owner, depth > 0);
        if (type.IsArray && type.GetArrayRank() == 1)
        {
            var e = type.GetElementType();
            // A null array becomes zero-length. Elements of an existing array keep their index in
            // the name, so element 2 of field Enemies is looked up as Enemies2. Only Unity object
            // or data elements are touched.
            var a = (Array)current ?? Array.CreateInstance(e, 0);
            if (typeof(Object).IsAssignableFrom(e) || Data(e))
                for (int i = 0; i < a.Length; i++) a.SetValue(Value(e, name + i, a.GetValue(i), owner, depth + 1), i);
            return a;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)(current ?? Activator.CreateInstance(type));
            var e = type.GetGenericArguments()[0];
            if (typeof(Object).IsAssignableFrom(e) || Data(e)) for (int i = 0; i < list.Count; i++) list[i] = Value(e, name + i, list[i], owner, depth + 1);
            return list;
        }
        // Nested serializable classes are created if null and filled field by field, stopping at
        // depth 4 so that a type containing itself cannot recurse without end.
        if (depth < 4 && Data(type))
        {
            current ??= Activator.CreateInstance(type);
            Fill(current, owner, depth + 1);
        }
        return current;
    }

    /// <summary>
    /// The parameterless constructor is needed because Value builds missing instances with
    /// Activator.CreateInstance.
    /// </summary>
    static bool Data(Type t) => t.IsClass && t.Assembly == Game && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;

    static bool Ui(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace == "TMPro");

    static bool Others(Transform t, Transform owner, List<Type> kinds)
    {
        // True when t, or an ancestor that is neither owner nor above it, carries one of the
        // owner's game component types. So when two objects of one kind each hold a child of the
        // same name, each gets its own child and not the other's.
        for (var a = t; a != null; a = a.parent)
            if (!owner.IsChildOf(a) && kinds.Any(k => a.GetComponent(k) != null)) return true;
        return false;
    }

    static Object Make(Type type, string name, Transform owner, bool asset)
    {
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            // Of the objects of that name, one in the owner's own subtree first, never one inside another object of the owner's kind.
            var kinds = owner.GetComponents<MonoBehaviour>().Select(m => m.GetType()).Where(t => t.Assembly == Game).ToList();
            var all = Object.FindObjectsOfType<Transform>(true).Where(t => t.name == name && (type == typeof(GameObject) || t.GetComponent(type) != null)).ToList();
            var named = all.FirstOrDefault(t => t.IsChildOf(owner)) ?? all.FirstOrDefault(t => !Others(t, owner, kinds));
            if (named != null) return type == typeof(GameObject) ? named.gameObject : named.GetComponent(type);
            // Not found by name: a non-UI MonoBehaviour with exactly one live instance, inactive
            // ones counted, is used as the manager; with zero or several, a placeholder is made.
            if (typeof(MonoBehaviour).IsAssignableFrom(type) && !Ui(type))
            {
                var live = Object.FindObjectsOfType(type, true);
                if (live.Length == 1) return live[0];
            }
            // For an abstract field type, the first concrete subtype in its assembly is built;
            // First throws if there is none.
            if (type.IsAbstract) type = type.Assembly.GetTypes().First(t => type.IsAssignableFrom(t) && !t.IsAbstract);
            // Prefab placeholders stay unparented, are filled themselves and are registered with
            // Engine.Prefab; the others become children of the owner.
            bool prefab = asset || name.Contains("Prefab");
            var go = new GameObject(name);
            // A RectTransform is added for UI types, or for scene children under a Canvas.
            if (Ui(type) || !prefab && owner.GetComponentInParent<Canvas>() != null) go.AddComponent<RectTransform>();
            if (!prefab) go.transform.SetParent(owner, false);
            if (type != typeof(GameObject)) go.AddComponent(type);
            else go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
            // Buttons, other selectables and images get a Text child.
            if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type) || type == typeof(UnityEngine.UI.Image))
                new GameObject("Text", typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(go.transform, false);
            if (prefab) { FillTree(go); Engine.Prefab(go); }
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
        try
        {
            // Non-scene assets are a Material without a shader, or an instance built through a
            // possibly non-public parameterless constructor; if construction throws, the field is
            // left null.
            var o = type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
        catch (Exception) { return null; }
    }
}
