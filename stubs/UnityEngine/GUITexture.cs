// Stand-in for Unity's legacy GUITexture (UnityEngine): a flat image placed by its transform (in viewport units) and pixel inset, with the hit test the code uses; nothing is drawn.
namespace UnityEngine
{
	public class GUITexture : Behaviour
	{
		[field: SerializeField] public Texture texture { get; set; }
		[field: SerializeField] public Rect pixelInset { get; set; }

		// True when the screen point falls inside the image's rectangle.
		public bool HitTest(Vector3 screen_position)
		{
			Vector3 anchor = transform.position;
			Rect inset = pixelInset;
			// Unity also adds transform scale to the size; it is ignored here.
			Rect on_screen = new Rect(anchor.x * Screen.width + inset.x, anchor.y * Screen.height + inset.y, inset.width, inset.height);
			return on_screen.Contains(screen_position);
		}
	}
}
