// Stand-in for Unity's UI, events and audio (part of the Unity host, not rebuilt): the members the game
// scripts call. A Button's submit runs its onClick; audio prints what it plays.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Only prints the clip name; Unity plays the sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { Host.Print("[audio] " + (clip != null ? clip.name : "(no clip)")); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minHeight, preferredHeight;
	}

	public struct Navigation
	{
		public Selectable selectOnDown, selectOnRight;
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
		public Navigation navigation;
	}

	public class Button : Selectable, ISubmitHandler
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public void OnSubmit(BaseEventData eventData)
		{
			// Only invokes onClick; Unity's Button also runs a pressed-state transition and
			// requires the object to be active in the hierarchy, not just enabled.
			if (interactable && enabled) onClick.Invoke();
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, data) => handler.OnSubmit(data);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			// Only active, enabled components receive the event.
			T[] handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || (b.enabled && b.gameObject.activeInHierarchy)).ToArray();
			// An exception from one handler stops the rest here; Unity logs it and goes on to the
			// next handler.
			foreach (T handler in handlers) functor(handler, eventData);
			return handlers.Length > 0;
		}
	}
}
