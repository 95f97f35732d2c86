// Stand-in for the Unity engine's core object model (UnityEngine.Object, Component, Behaviour,
// MonoBehaviour, GameObject, Transform). Shell to be filled in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public sealed class GameObject : Object
    {
        public Transform transform { get; internal set; }
    }

    public class Transform : Component, IEnumerable
    {
        public IEnumerator GetEnumerator() { yield break; }
    }
}
