// Stand-in for Unity's Camera (UnityEngine): a pinhole or orthographic mapping between the screen and the world; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public RenderTexture targetTexture { get; set; }

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Object found in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera camera = (Camera)found;
					if (camera.enabled && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		public float aspect
		{
			get { return pixel_width / pixel_height; }
		}

		private float pixel_width
		{
			get { return (object)targetTexture != null ? targetTexture.width : Screen.width; }
		}

		private float pixel_height
		{
			get { return (object)targetTexture != null ? targetTexture.height : Screen.height; }
		}

		// Nothing is drawn: the target keeps what it held.
		public void Render()
		{
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixel_width, position.y / pixel_height, position.z);
		}

		// The ray from the near plane through the screen point, in world space.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 viewport = ScreenToViewportPoint(position);
			float ndc_x = viewport.x * 2f - 1f;
			float ndc_y = viewport.y * 2f - 1f;
			Transform own = transform;
			Quaternion rotation = own.rotation;
			if (orthographic)
			{
				Vector3 offset = new Vector3(ndc_x * orthographicSize * aspect, ndc_y * orthographicSize, nearClipPlane);
				return new Ray(own.position + rotation * offset, rotation * Vector3.forward);
			}
			float half_height = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 direction = new Vector3(ndc_x * half_height * aspect, ndc_y * half_height, 1f);
			return new Ray(own.position + rotation * (direction * nearClipPlane), rotation * direction);
		}
	}
}
