/*
 * Declares a MonoBehaviour with no fields or methods, so adding it to a GameObject gives it no
 * behaviour.
 */
using UnityEngine;

namespace UniMerge.Demo {
	public class EmptyTestScript : MonoBehaviour {
		
		#region Public Variables
		
		#endregion
		
		#region Private Variables
		
		#endregion
		
		#region MonoBehaviour Functions
		
		#endregion
		
		#region Public Functions
		
		#endregion
		
		#region Coroutine Functions
		
		#endregion
		
		#region Private Functions
		
		#endregion
		
	}
}
