// Stand-in for Unity's UI Toolkit: documents built from UXML views, elements, inline styles, focus, up/down navigation
// and button submit, as the game's scripts use them. Nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.UIElements
{
    public class VisualTreeAsset : Object
    {
        readonly string path;

        internal VisualTreeAsset(string path)
        {
            this.path = path;
        }

        // A fresh element tree from the UXML file: ui:VisualElement, ui:Label and ui:Button with name, text, class and a style's width
        internal VisualElement CloneTree()
        {
            var root = new VisualElement();
            AddChildren(root, XDocument.Load(path).Root);
            return root;
        }

        static void AddChildren(VisualElement parent, XElement xml)
        {
            foreach (XElement node in xml.Elements())
            {
                VisualElement element = node.Name.LocalName switch
                {
                    "VisualElement" => new VisualElement(),
                    "Label" => new Label(),
                    "Button" => new Button(),
                    _ => null,
                };
                if (element == null)
                {
                    continue;
                }
                element.name = (string)node.Attribute("name");
                string width = ((string)node.Attribute("style") ?? "").Split(';').Select(rule => rule.Split(':')).FirstOrDefault(rule => rule[0].Trim() == "width")?[1];
                element.style.width = width == null ? 0 : float.Parse(width.Trim().Replace("px", ""), System.Globalization.CultureInfo.InvariantCulture);
                if (element is TextElement textElement)
                {
                    textElement.text = (string)node.Attribute("text") ?? "";
                }
                foreach (string className in ((string)node.Attribute("class") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    element.AddToClassList(className);
                }
                parent.Add(element);
                AddChildren(element, node);
            }
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset;

        public VisualElement rootVisualElement { get; private set; }

        // The view is built anew each time the document is enabled
        void OnEnable()
        {
            rootVisualElement = visualTreeAsset != null ? visualTreeAsset.CloneTree() : new VisualElement();
        }

        // Up/down arrows move the focus to the previous/next enabled, shown button of the focused document
        internal static void Navigate()
        {
            int direction = Keyboard.current.downArrow.wasPressedThisFrame ? 1 : Keyboard.current.upArrow.wasPressedThisFrame ? -1 : 0;
            if (direction == 0)
            {
                return;
            }
            foreach (UIDocument document in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<UIDocument>()).ToList())
            {
                VisualElement root = document.rootVisualElement;
                VisualElement focused = root?.focusController.focusedElement;
                List<VisualElement> buttons = root?.Descendants().Where(e => e is Button && e.enabledInHierarchy && e.shown).ToList();
                int index = buttons?.IndexOf(focused) ?? -1;
                if (index >= 0 && index + direction >= 0 && index + direction < buttons.Count)
                {
                    Engine.Guard(() => buttons[index + direction].Focus());
                }
            }
        }
    }

    public enum DisplayStyle
    {
        Flex,
        None
    }

    public struct StyleColor
    {
        public Color value;

        public StyleColor(Color value)
        {
            this.value = value;
        }

        public static implicit operator StyleColor(Color value) => new StyleColor(value);
    }

    public struct StyleLength
    {
        public float value;

        public static implicit operator StyleLength(float value) => new StyleLength { value = value };
    }

    public struct StyleFloat
    {
        public float value;

        public static implicit operator StyleFloat(float value) => new StyleFloat { value = value };
    }

    public struct StyleEnum<T> where T : struct
    {
        public T value;

        public static implicit operator StyleEnum<T>(T value) => new StyleEnum<T> { value = value };
    }

    // The element's inline style: values are stored, nothing is laid out
    public class InlineStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; }
        public StyleColor color { get; set; } = Color.white;
        public StyleColor backgroundColor { get; set; }
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        public StyleEnum<TextAnchor> unityTextAlign { get; set; }
        public StyleLength fontSize { get; set; }
        public StyleFloat opacity { get; set; } = 1f;
        public StyleLength width { get; set; }
        public StyleLength marginLeft { get; set; }
        public StyleLength marginRight { get; set; }
        public StyleLength marginTop { get; set; }
        public StyleLength marginBottom { get; set; }
        public StyleLength paddingLeft { get; set; }
        public StyleLength paddingRight { get; set; }
        public StyleLength paddingTop { get; set; }
        public StyleLength paddingBottom { get; set; }
    }

    public class ResolvedStyle
    {
        readonly VisualElement element;

        internal ResolvedStyle(VisualElement element)
        {
            this.element = element;
        }

        /// <summary>
        /// Unity gives the width computed by layout here; this stub returns the inline style width,
        /// which is 0 unless it was set.
        /// </summary>
        public float width => element.style.width.value;
    }

    public class ElementTransform
    {
        public Vector3 position { get; set; }
    }

    public class FocusController
    {
        public VisualElement focusedElement { get; internal set; }
    }

    public class EventBase : IDisposable
    {
        public VisualElement target { get; set; }

        /// <summary>
        /// Empty in this stub; in Unity, disposing a pooled event returns it to its pool.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class FocusInEvent : EventBase
    {
    }

    public class NavigationSubmitEvent : EventBase
    {
    }

    public delegate void EventCallback<TEventType, TCallbackArgs>(TEventType evt, TCallbackArgs userArgs);

    public class VisualElement
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        readonly List<(Type type, Action<EventBase> callback)> callbacks = new List<(Type, Action<EventBase>)>();
        FocusController _focusController;
        bool enabledSelf = true;

        public string name { get; set; }
        public VisualElement parent { get; private set; }
        public InlineStyle style { get; } = new InlineStyle();
        public ResolvedStyle resolvedStyle => new ResolvedStyle(this);
        public ElementTransform transform { get; } = new ElementTransform();
        public bool visible { get; set; } = true;
        public object userData { get; set; }
        public bool enabledInHierarchy => enabledSelf && (parent == null || parent.enabledInHierarchy);

        // Visible, displayed and not faded out, with all its parents
        internal bool shown => visible && style.display.value != DisplayStyle.None && style.opacity.value > 0 && (parent == null || parent.shown);

        public FocusController focusController => parent != null ? parent.focusController : _focusController ??= new FocusController();

        public T Q<T>(string name) where T : VisualElement => Descendants().OfType<T>().FirstOrDefault(e => e.name == name);

        // The element and all below it, in tree order
        internal IEnumerable<VisualElement> Descendants() => new[] { this }.Concat(children.SelectMany(c => c.Descendants()));

        public IEnumerable<VisualElement> Children() => children;

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        public void Clear()
        {
            foreach (VisualElement child in children)
            {
                child.parent = null;
            }
            children.Clear();
        }

        public void AddToClassList(string className) => classes.Add(className);
        public IEnumerable<string> GetClasses() => classes;
        public void SetEnabled(bool value) => enabledSelf = value;

        public void RegisterCallback<TEventType, TUserArgsType>(EventCallback<TEventType, TUserArgsType> callback, TUserArgsType userArgs) where TEventType : EventBase
        {
            callbacks.Add((typeof(TEventType), evt => callback((TEventType)evt, userArgs)));
        }

        // Buttons take the focus when enabled; the focus-in callbacks run
        public void Focus()
        {
            if (this is not Button || !enabledInHierarchy)
            {
                return;
            }
            focusController.focusedElement = this;
            SendEvent(new FocusInEvent { target = this });
        }

        /// <summary>
        /// Unity dispatches events through the panel, trickling down and bubbling up through the
        /// ancestors; this stub runs only this element's own callbacks, at once, and turns a submit
        /// on an enabled button into a click first.
        /// </summary>
        public void SendEvent(EventBase evt)
        {
            if (evt is NavigationSubmitEvent && this is Button button && enabledInHierarchy)
            {
                button.Click();
            }
            foreach ((Type type, Action<EventBase> callback) in callbacks.ToList())
            {
                if (type.IsInstanceOfType(evt))
                {
                    callback(evt);
                }
            }
        }
    }

    public class TextElement : VisualElement
    {
        public string text { get; set; } = "";
    }

    public class Label : TextElement
    {
        public Label()
        {
        }

        public Label(string text)
        {
            this.text = text;
        }
    }

    public class Button : TextElement
    {
        public event Action clicked;

        internal void Click() => clicked?.Invoke();
    }
}
