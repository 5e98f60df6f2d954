// Stand-in for Unity: the engine's frame loop, message calls, cloning, destruction and scene loading.
// Engine is the host-side entry (not a Unity type): the host registers scene builders, steps frames and presses keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static bool inFrame;
        static string pendingScene;

        // Scene name -> the builder that creates its objects (filled by the host)
        public static Dictionary<string, Action> Scenes { get; } = new Dictionary<string, Action>();

        // Set by Application.Quit(); the host may clear it
        public static bool QuitRequested { get; set; }

        // The names of the clips played since the current scene loaded
        public static List<string> SoundsPlayed { get; } = new List<string>();

        // The live objects, in creation order
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        // Holds a keyboard key (by its control name, such as "upArrow" or "w") down or lets it go, from the next frame on
        public static void SetKey(string controlName, bool down) => Keyboard.current.SetKey(controlName, down);

        // Runs one frame
        public static void Step(float deltaTime)
        {
            inFrame = true;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Keyboard.current.UpdateState();
            InputActionRebindingExtensions.RebindingOperation.UpdateAll();
            UIDocument.Navigate();

            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (Live(behaviour) && behaviour.awoken && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Only Update and LateUpdate are sent each frame in this stub, and FixedUpdate is
            // never called, unlike Unity, which calls it on its fixed timestep.
            foreach (string message in new[] { "Update", "LateUpdate" })
            {
                foreach (MonoBehaviour behaviour in behaviours.ToList())
                {
                    if (Live(behaviour) && behaviour.started)
                    {
                        Send(behaviour, message);
                    }
                }
            }

            foreach (Object obj in destroyQueue)
            {
                DestroyNow(obj);
            }
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            inFrame = false;

            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        static bool Live(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;

        internal static void LoadScene(string sceneName)
        {
            if (!Scenes.ContainsKey(sceneName))
            {
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been registered");
            }
            if (inFrame)
            {
                pendingScene = sceneName;
            }
            else
            {
                // Outside a frame the scene loads at once in this stub, unlike Unity, whose
                // SceneManager.LoadScene completes in the next frame.
                Load(sceneName);
            }
        }

        static void Load(string sceneName)
        {
            foreach (GameObject gameObject in objects)
            {
                MarkDestroyed(gameObject);
            }
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            SoundsPlayed.Clear();

            // Awake and OnEnable wait until the whole scene is built, as Unity reads a whole scene first
            building = true;
            try
            {
                Scenes[sceneName]();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                Wake(behaviour);
            }
        }

        // Awake and OnEnable for every active behaviour in the object and its children
        internal static void Activate(GameObject gameObject)
        {
            if (building || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>())
            {
                Wake(behaviour);
            }
        }

        static void Wake(MonoBehaviour behaviour)
        {
            if (!Live(behaviour))
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (!behaviour.enableSent && Live(behaviour))
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(type, message)] = method;
            }
            if (method != null)
            {
                // A Start that returns IEnumerator only has its enumerator created and dropped
                // here, so none of its body runs, unlike Unity, which runs it as a coroutine.
                Guard(() => method.Invoke(behaviour, null));
            }
        }

        // An exception thrown by a script is written to stderr and the game goes on, as in Unity
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine((exception is TargetInvocationException && exception.InnerException != null ? exception.InnerException : exception).ToString());
            }
        }

        // Copies the object and its children with every component; references into the original's hierarchy point at the copies
        internal static GameObject Clone(GameObject original, bool activate = true)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            foreach (Component component in map.Values.OfType<Component>())
            {
                foreach (FieldInfo field in Fields(component.GetType()))
                {
                    object value = field.GetValue(component);
                    if (value is Object reference && map.TryGetValue(reference, out Object mapped))
                    {
                        field.SetValue(component, mapped);
                    }
                    else if (value is Object[] array)
                    {
                        var remapped = (Object[])array.Clone();
                        for (int i = 0; i < remapped.Length; i++)
                        {
                            if (remapped[i] is not null && map.TryGetValue(remapped[i], out Object item))
                            {
                                remapped[i] = item;
                            }
                        }
                        field.SetValue(component, remapped);
                    }
                }
            }
            if (activate)
            {
                Activate(copy);
            }
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.active = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (parent != null)
            {
                copy.transform.Attach(parent);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;

            foreach (Component component in source.components.Where(c => c is not Transform))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType());
                foreach (FieldInfo field in Fields(component.GetType()))
                {
                    // Scripts keep their public (serialized) fields; the engine's own components keep all their state
                    if (field.IsPublic || field.DeclaringType.Assembly == typeof(Engine).Assembly)
                    {
                        field.SetValue(clone, field.GetValue(component));
                    }
                }
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.enableSent = behaviour.started = false;
                    behaviours.Add(behaviour);
                }
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    yield return field;
                }
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (obj is not null)
            {
                destroyQueue.Add(obj);
            }
        }

        /// <summary>
        /// Destroying only marks objects in this stub and never sends OnDisable or OnDestroy,
        /// including on scene loads, unlike Unity, which calls them on each destroyed script.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                MarkDestroyed(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in gameObject.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }
}
