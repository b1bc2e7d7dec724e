// Stand-in for UnityEngine's Camera: settings kept, renders nothing; points are projected as a perspective camera would.
using System;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// The first live, enabled camera tagged "MainCamera".
		public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

		public void Render() { }

		// Half the view's height at distance 1.
		float HalfHeight { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = p.z * HalfHeight, w = h * pixelWidth / pixelHeight;
			return new Vector3((p.x / w + 1f) * 0.5f * pixelWidth, (p.y / h + 1f) * 0.5f * pixelHeight, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = position.z * HalfHeight, w = h * pixelWidth / pixelHeight;
			return transform.position + transform.TransformDirection(new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z));
		}
	}
}
