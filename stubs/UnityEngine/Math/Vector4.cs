// Stand-in for UnityEngine's Vector4: four floats (the scripts build one to hand to a material).
namespace UnityEngine
{
	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z = 0f, float w = 0f) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}
}
