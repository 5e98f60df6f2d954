// Stand-in for Unity's Input System: the project-wide actions read from the .inputactions asset, keyboard controls
// set by the host, binding overrides saved and loaded as JSON, and interactive rebinding, as the game's scripts use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        static InputActionAsset _actions;

        // The project-wide actions
        public static InputActionAsset actions => _actions ??= Resources.Load<InputActionAsset>("InputSystem_Actions");

        // "<Keyboard>/w" and "/Keyboard/w" both name the keyboard's w key
        internal static string Normalize(string path) => (path ?? "").Replace("<", "").Replace(">", "").TrimStart('/').ToLowerInvariant();

        // Only the keyboard has controls here: no gamepad is connected and the mouse is never pressed
        internal static ButtonControl FindControl(string path)
        {
            string normalized = Normalize(path);
            return normalized.StartsWith("keyboard/") ? Keyboard.current[normalized.Substring("keyboard/".Length)] : null;
        }
    }

    public class InputActionAsset : Object
    {
        internal readonly List<InputAction> actions = new List<InputAction>();

        // Unity's JSON: maps, each with actions and bindings
        internal static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            foreach (JsonNode map in JsonNode.Parse(json)["maps"].AsArray())
            {
                var mapActions = map["actions"].AsArray().Select(a => new InputAction((string)a["name"])).ToList();
                foreach (JsonNode binding in map["bindings"].AsArray())
                {
                    mapActions.FirstOrDefault(a => a.name == (string)binding["action"])?.bindingList.Add(new InputBinding
                    {
                        path = (string)binding["path"],
                        isPartOfComposite = (bool?)binding["isPartOfComposite"] ?? false,
                    });
                }
                asset.actions.AddRange(mapActions);
            }
            return asset;
        }

        public InputAction FindAction(string actionName) => actions.FirstOrDefault(a => string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase));
    }

    public class InputAction
    {
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        bool enabled = true;

        internal InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }
        public IReadOnlyList<InputBinding> bindings => bindingList;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        // A disabled action reads nothing
        public bool IsPressed() => enabled && Controls().Any(c => c.isPressed);
        public bool WasPressedThisFrame() => enabled && Controls().Any(c => c.wasPressedThisFrame);

        IEnumerable<ButtonControl> Controls() => bindingList.Select(b => InputSystem.FindControl(b.effectivePath)).Where(c => c != null);
    }

    public struct InputBinding
    {
        public string path { get; set; }
        public string overridePath { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => string.IsNullOrEmpty(overridePath) ? path : overridePath;

        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            InputBinding binding = action.bindingList[bindingIndex];
            binding.overridePath = path;
            action.bindingList[bindingIndex] = binding;
        }

        // A readable control name, such as "Up Arrow"
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, InputBinding.DisplayStringOptions options = 0)
        {
            // The options argument is ignored in this stub and the text is built from the binding
            // path, unlike Unity, which uses the control's display names and honours the options.
            IEnumerable<string> parts = action.bindingList[bindingIndex].effectivePath.Replace("<", "").Replace(">", "").TrimStart('/').Split('/').Skip(1);
            return string.Join(" ", parts.Select(part => Regex.Replace(part, "(?<=[a-z0-9])([A-Z])", " $1")).Select(word => char.ToUpperInvariant(word[0]) + word.Substring(1)));
        }

        /// <summary>
        /// The JSON here identifies each override by action name and binding index, unlike Unity's,
        /// which identifies bindings by id, so the two formats don't mix.
        /// </summary>
        public static string SaveBindingOverridesAsJson(this InputActionAsset asset)
        {
            var overrides = new JsonArray();
            foreach (InputAction action in asset.actions)
            {
                for (int i = 0; i < action.bindingList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(action.bindingList[i].overridePath))
                    {
                        overrides.Add(new JsonObject { ["action"] = action.name, ["index"] = i, ["path"] = action.bindingList[i].overridePath });
                    }
                }
            }
            return new JsonObject { ["bindings"] = overrides }.ToJsonString();
        }

        // Empty text: no overrides
        public static void LoadBindingOverridesFromJson(this InputActionAsset asset, string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                asset.RemoveAllBindingOverrides();
            }
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            foreach (JsonNode binding in JsonNode.Parse(json)["bindings"].AsArray())
            {
                asset.FindAction((string)binding["action"])?.ApplyBindingOverride((int)binding["index"], (string)binding["path"]);
            }
        }

        public static void RemoveAllBindingOverrides(this InputActionAsset asset)
        {
            foreach (InputAction action in asset.actions)
            {
                for (int i = 0; i < action.bindingList.Count; i++)
                {
                    action.ApplyBindingOverride(i, null);
                }
            }
        }

        /// <summary>
        /// The operation in this stub never writes the chosen key into the action and allows the
        /// action to stay enabled. Unity applies the selected control as a binding override on
        /// completion and throws if the action is enabled.
        /// </summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action) => new RebindingOperation();

        // Once started, waits for the next key pressed in a later frame: the cancel key cancels, any other key not excluded completes
        public sealed class RebindingOperation : IDisposable
        {
            static readonly List<RebindingOperation> running = new List<RebindingOperation>();
            readonly List<string> excluded = new List<string>();
            string cancelPath;
            Action<RebindingOperation> onComplete;
            Action<RebindingOperation> onCancel;

            public InputControl selectedControl { get; private set; }

            public RebindingOperation WithControlsExcluding(string path)
            {
                excluded.Add(InputSystem.Normalize(path));
                return this;
            }

            public RebindingOperation WithCancelingThrough(string path)
            {
                cancelPath = InputSystem.Normalize(path);
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            public RebindingOperation Start()
            {
                running.Add(this);
                return this;
            }

            public void Dispose() => running.Remove(this);

            internal static void UpdateAll()
            {
                KeyControl key = Keyboard.current.allKeys.FirstOrDefault(k => k.wasPressedThisFrame);
                if (key == null)
                {
                    return;
                }
                foreach (RebindingOperation operation in running.ToList())
                {
                    string path = InputSystem.Normalize(key.path);
                    if (path == operation.cancelPath)
                    {
                        running.Remove(operation);
                        Engine.Guard(() => operation.onCancel?.Invoke(operation));
                    }
                    else if (!operation.excluded.Any(path.Contains))
                    {
                        running.Remove(operation);
                        operation.selectedControl = key;
                        Engine.Guard(() => operation.onComplete?.Invoke(operation));
                    }
                }
            }
        }
    }

    public class InputControl
    {
        public string path { get; internal set; }
    }

    public class Keyboard
    {
        /// <summary>
        /// Only these keys exist in this stub, so any other name gives null from the indexer;
        /// Unity's keyboard also has shift, control, the function keys and more.
        /// </summary>
        static readonly string[] keyNames = "abcdefghijklmnopqrstuvwxyz0123456789".Select(c => c.ToString())
            .Concat(new[] { "space", "enter", "escape", "tab", "backspace", "upArrow", "downArrow", "leftArrow", "rightArrow" }).ToArray();

        readonly Dictionary<string, KeyControl> keys;

        Keyboard()
        {
            keys = keyNames.ToDictionary(n => n.ToLowerInvariant(), n => new KeyControl { path = "/Keyboard/" + n });
            anyKey = new AnyKeyControl(this);
        }

        public static Keyboard current { get; } = new Keyboard();

        public KeyControl this[string controlName] => keys.TryGetValue(controlName.ToLowerInvariant(), out KeyControl key) ? key : null;
        public ButtonControl anyKey { get; }
        public KeyControl spaceKey => this["space"];
        public KeyControl escapeKey => this["escape"];
        public KeyControl upArrow => this["upArrow"];
        public KeyControl downArrow => this["downArrow"];
        internal IEnumerable<KeyControl> allKeys => keys.Values;

        internal void SetKey(string controlName, bool down)
        {
            KeyControl key = this[controlName] ?? throw new ArgumentException($"Unknown key '{controlName}'");
            key.next = down;
        }

        // Each control's "pressed this frame" is "down now, up last frame"
        internal void UpdateState()
        {
            foreach (KeyControl key in keys.Values)
            {
                key.downLast = key.down;
                key.down = key.next;
            }
        }

        sealed class AnyKeyControl : ButtonControl
        {
            readonly Keyboard keyboard;

            internal AnyKeyControl(Keyboard keyboard)
            {
                this.keyboard = keyboard;
                path = "/Keyboard/anyKey";
            }

            public override bool isPressed => keyboard.allKeys.Any(k => k.isPressed);
            public override bool wasPressedThisFrame => keyboard.allKeys.Any(k => k.wasPressedThisFrame);
        }
    }

    // The mouse is never pressed here
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
    }

    // No gamepad is connected
    public class Gamepad
    {
        public static Gamepad current => null;
        public ButtonControl buttonSouth { get; } = new ButtonControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        internal bool next;
        internal bool down;
        internal bool downLast;

        public virtual bool isPressed => down;
        public virtual bool wasPressedThisFrame => down && !downLast;
    }

    public class KeyControl : ButtonControl
    {
    }
}
