// Stand-in for Unity's engine (UnityEngine.dll), not the engine itself: the members that the scripts
// of src/ call and that the Player needs to build their scene, and no more. Nothing is drawn.
// Objects, components and the scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>A copy of a GameObject and its components, added to the scene.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject original works in this stub, and its children are not copied (the
            // clone's Transform starts with none), unlike Unity, which clones any Object with its
            // whole hierarchy.
            GameObject source = original as GameObject;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.components.Clear();
            foreach (Component component in source.components)
            {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy as T;
        }

        /// <summary>A destroyed GameObject leaves the scene and its frame loop.</summary>
        public static void Destroy(Object obj)
        {
            // A GameObject leaves the scene at once and a Component is ignored, unlike Unity,
            // which removes either after the current Update loop.
            if (obj is GameObject gameObject)
            {
                gameObject.destroyed = true;
                PlayerLoop.objects.Remove(gameObject);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        private List<Transform> children = new List<Transform>();

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            parent.children.Add(this);
        }

        internal override Component Copy()
        {
            Transform copy = (Transform)base.Copy();
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.invocations.Add(new PlayerLoop.Invocation
            {
                owner = this, method = methodName, due = PlayerLoop.time + time, rate = repeatRate
            });
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.invocations.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.Resume(this, routine);
        }
    }
}
