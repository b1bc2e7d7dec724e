/*
 * Declares two localization attributes. The first runs the static method it marks once at startup,
 * before the first scene loads. The second only tags classes for editor initialization.
 */
using System;

using UnityEngine;

using Object = UnityEngine.Object;


namespace I2.Loc
{
	//--[ ATTRIBUTES ]---------------------
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class I2RuntimeInitialize : RuntimeInitializeOnLoadMethodAttribute
	{
		public I2RuntimeInitialize() : base(RuntimeInitializeLoadType.BeforeSceneLoad) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class I2EditorInitialize : Attribute
	{
		public I2EditorInitialize() { }
	}
}
