// Stand-in for Unity: UI widgets and events, TextMeshPro text, Input System actions and scene
// loading. Widgets only hold values; the start clicks buttons and drags sliders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call wired in the scene: a public method of the target, with an optional object argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object argument;
    }

    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, Object argument = null) =>
            _persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        protected void InvokePersistent(object dynamicArgument, bool hasDynamicArgument)
        {
            foreach (var call in _persistentCalls.ToList())
            {
                if (call.target == null) continue;
                object[] args = call.argument != null ? new object[] { call.argument }
                    : hasDynamicArgument ? new[] { dynamicArgument } : new object[0];
                // The method is matched by name and argument count only, taking the first public
                // instance match; Unity binds a persistent call to one stored signature.
                var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length == args.Length);
                try { method?.Invoke(call.target, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (var call in _calls.ToList()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// This event has no AddListener, unlike Unity's UnityEvent&lt;T0&gt;, so only persistent
        /// calls run.
        /// </summary>
        public void Invoke(T0 arg0) => InvokePersistent(arg0, true);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();
        [SerializeField] bool _interactable = true;

        public ButtonClickedEvent onClick => _onClick;
        public bool interactable { get => _interactable; set => _interactable = value; }
    }

    /// <summary>Setting value fires onValueChanged when it changes.</summary>
    public class Slider : MonoBehaviour
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] SliderEvent _onValueChanged = new SliderEvent();
        [SerializeField] float _value;
        [SerializeField] float _maxValue = 1f;

        public SliderEvent onValueChanged => _onValueChanged;
        public float maxValue { get => _maxValue; set => _maxValue = value; }

        public float value
        {
            get => _value;
            set
            {
                // Unity clamps the value to the slider's range; this stub stores any value, even
                // one above maxValue.
                if (_value == value) return;
                _value = value;
                _onValueChanged.Invoke(value);
            }
        }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class ScrollRect : MonoBehaviour { }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;

        public float alpha { get => _alpha; set => _alpha = value; }
    }
}

namespace TMPro
{
    using UnityEngine;

    public abstract class TMP_Text : MonoBehaviour
    {
        [SerializeField] string _text = "";

        public string text { get => _text; set => _text = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.InputSystem
{
    /// <summary>An action bound to one key path, e.g. "&lt;Keyboard&gt;/escape"; enabled actions fire on a press.</summary>
    public sealed class InputAction
    {
        static readonly List<InputAction> s_enabled = new List<InputAction>();
        readonly string _binding;

        public struct CallbackContext { }

        /// <summary>
        /// The name is dropped here; Unity keeps it as the action's name.
        /// </summary>
        public InputAction(string name = null, string binding = null) { _binding = binding; }

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            if (!s_enabled.Contains(this)) s_enabled.Add(this);
        }

        public void Disable() => s_enabled.Remove(this);

        /// <summary>The host's key press: "escape" reaches the actions bound to "&lt;Keyboard&gt;/escape".</summary>
        public static void Press(string key)
        {
            foreach (var action in s_enabled.ToList())
                if (string.Equals(action._binding, "<Keyboard>/" + key, StringComparison.OrdinalIgnoreCase))
                    action.performed?.Invoke(new CallbackContext());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The load happens at the end of the frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.RequestLoad(sceneName);
            return new AsyncOperation();
        }
    }
}

// Only named in a using directive of the game; a namespace exists in an assembly through a type.
namespace UnityEngine.EventSystems { internal static class NamespaceMarker { } }
namespace UnityEngine.UIElements { internal static class NamespaceMarker { } }
