/*
 * Lists the input kinds that a translation tag can target, from Any to specific devices.
 */
using UnityEngine;
using System;

using Object = UnityEngine.Object;

namespace I2.Loc
{
	public enum eTransTag_Input { Any, PC, Touch, VR, XBox, PS4, Controller }
}
