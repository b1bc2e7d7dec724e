// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, Slider, InputField): values kept, events raised on change as the engine does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }

		// As the engine's control does on waking: without a target graphic it takes the Graphic on its object.
		protected virtual void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool on;
		ToggleGroup toggleGroup;
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; if (on) toggleGroup?.NotifyToggleOn(this); onValueChanged.Invoke(value); }
		}
		// As the engine's: a toggle of a group turned on turns the group's others off (raising their events) before its own event.
		public ToggleGroup group
		{
			get { return toggleGroup; }
			set { toggleGroup?.toggles.Remove(this); toggleGroup = value; toggleGroup?.toggles.Add(this); }
		}
	}

	// The engine's ToggleGroup as with allowSwitchOff set: a toggle of it may also be turned off.
	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public void NotifyToggleOn(Toggle toggle) { foreach (Toggle other in toggles.ToArray()) if (other != toggle) other.isOn = false; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		float current, min, max = 1f;
		public float value
		{
			get { return current; }
			set { float v = Mathf.Clamp(value, min, max); if (current == v) return; current = v; onValueChanged.Invoke(v); }
		}
		public float minValue { get { return min; } set { if (min != value) { min = value; this.value = current; } } }
		public float maxValue { get { return max; } set { if (max != value) { max = value; this.value = current; } } }
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		string textValue = "";
		public string text
		{
			get { return textValue; }
			set { if (textValue == value) return; textValue = value ?? ""; onValueChanged.Invoke(textValue); }
		}
	}
}
