// Stand-in for Unity's Camera (engine, not rebuilt): view geometry only, no pixels are drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		[NonSerialized] float m_Aspect;
		[NonSerialized] bool m_AspectSet;

		// Width over height of the pixel rect unless set by script.
		public float aspect
		{
			get
			{
				if (m_AspectSet) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0 ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; m_AspectSet = true; }
		}

		// The viewport rect in pixels of the target texture, or of the screen.
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				float x0 = Mathf.Clamp01(rect.xMin) * w, x1 = Mathf.Clamp01(rect.xMax) * w;
				float y0 = Mathf.Clamp01(rect.yMin) * h, y1 = Mathf.Clamp01(rect.yMax) * h;
				return new Rect(x0, y0, x1 - x0, y1 - y0);
			}
		}

		// The enabled camera tagged MainCamera with the highest depth.
		public static Camera main
		{
			get
			{
				Camera best = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = o as Camera;
					if (c == null || !c.enabled || c.gameObject.tag != "MainCamera") continue;
					if (best == null || c.depth > best.depth) best = c;
				}
				return best;
			}
		}

		// Nothing is drawn.
		public void Render() { }

		// A ray from the near plane through the screen point (pixels, origin bottom-left). The camera
		// looks along its transform's +z; its scale is ignored, as in Unity.
		public Ray ScreenPointToRay(Vector3 p)
		{
			Rect r = pixelRect;
			float nx = (p.x - r.x) / r.width * 2f - 1f, ny = (p.y - r.y) / r.height * 2f - 1f;
			float half = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * nearClipPlane;
			Vector3 local = new Vector3(nx * half * aspect, ny * half, nearClipPlane);
			Quaternion rot = transform.rotation;
			Vector3 origin = transform.position + rot * local;
			return new Ray(origin, orthographic ? rot * Vector3.forward : rot * local);
		}
	}
}
