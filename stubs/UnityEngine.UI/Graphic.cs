// Stand-in for UnityEngine.UI's graphics (Graphic, Text, Image, RawImage): plain components that keep their values and draw nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct UIVertex { }

	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		// The engine's RequireComponent(RectTransform): the object gets one if it has a plain Transform.
		public RectTransform rectTransform { get { return (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
		protected virtual void OnFillVBO(List<UIVertex> vbo) { }
	}

	public class Text : Graphic
	{
		string textValue = "";
		public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
	}

	public class Image : Graphic
	{
		float fill = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
		// Sizes to the sprite's pixels in the engine; placeholder sprites have no size, so the rect is kept.
		public void SetNativeSize() { }
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
		public void SetNativeSize() { }
	}
}
