// Stand-in for UnityEngine's Canvas and CanvasGroup: markers of the UI root and a group alpha; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
