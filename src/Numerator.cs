using UnityEngine;
using UnityEngine.UI;

// A whole-number field with minus and plus buttons; like a Slider, a new value raises onValueChanged.
public class Numerator : MonoBehaviour
{
	public Text valueLabel;
	public float minValue;
	public float maxValue = 10;
	public Slider.SliderEvent onValueChanged = new Slider.SliderEvent();
	float current;

	public float value
	{
		get { return current; }
		set
		{
			float v = Mathf.Clamp(Mathf.RoundToInt(value), minValue, maxValue);
			valueLabel.text = v.ToString();
			if (current == v) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}

	public void Increase() { value = current + 1; }
	public void Decrease() { value = current - 1; }
}
