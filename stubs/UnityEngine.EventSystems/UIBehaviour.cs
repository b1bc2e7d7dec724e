// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of UI components (nothing calls its messages; a host may send them by name).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnRectTransformDimensionsChange() { }
	}
}
