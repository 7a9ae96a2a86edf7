// Stand-in for UnityEngine.Camera: projection settings and the screen/viewport/world conversions for its transform; renders nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera on an active object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>
		/// pixelRect and aspect are private in this stub, as are ViewportToScreenPoint,
		/// WorldToViewportPoint and ViewportPointToRay, while Unity's Camera makes all of these
		/// public.
		/// </summary>
		Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		// Half the view's height at distance d in front of the camera.
		float HalfHeight(float d) { return orthographic ? orthographicSize : d * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}
		Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * hh * aspect, (v.y * 2f - 1f) * hh, v.z);
			return transform.position + transform.rotation * local;
		}
		Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float hh = HalfHeight(local.z);
			if (hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3((local.x / (hh * aspect) + 1f) * 0.5f, (local.y / hh + 1f) * 0.5f, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }

		Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}
}
