// Stand-in for the Unity engine: game objects and their components, Addressables, and the network server flag.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class GameObject
    {
        /// <summary>
        /// The transform is kept outside the component list, so GetComponent&lt;Transform&gt;()
        /// gives null here, while Unity returns the object's transform.
        /// </summary>
        public Transform transform = new Transform();
        private readonly List<Component> components = new List<Component>();

        // Attaches the component and calls its Awake at once, as Unity does.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        public T Result;

        public T WaitForCompletion()
        {
            return Result;
        }
    }

    public static class Addressables
    {
        public static Dictionary<string, object> assets = new Dictionary<string, object>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(string address)
        {
            return new AsyncOperationHandle<T> { Result = (T)assets[address] };
        }
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// A plain settable field here; in UNet it is read-only and becomes true when a server
        /// starts.
        /// </summary>
        public static bool active;
    }
}
