/*
 * Fills a slider and tints its fill image from the min colour to the max colour as the value
 * rises.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderColor : MonoBehaviour {
	public Image   FillImage;
    public Color   MaxValueColor = Color.green;
    public Color   MinValueColor = Color.red;

    private Slider slider;

    void Awake() {
        slider = gameObject.GetComponent<Slider>();        
    }

    public void UpdateSliderBar(float val) {
        slider.value = val;
        // The tint uses val over maxValue, so for example 50 of 100 gives the midpoint colour;
        // Lerp clamps fractions outside 0 to 1.
        FillImage.color = Color.Lerp(MinValueColor, MaxValueColor, val / slider.maxValue );
    }


}
