// Stand-in for Unity's UnityEngine.Camera: an orthographic camera looking down +z, without rotation, 100 pixels per
// world unit on the Screen size; it maps points between world, screen and viewport space. Nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>Half the view height in world units: 5.4 makes 1080 screen pixels 10.8 units (100 px a unit).</summary>
		const float OrthographicSize = 5.4f;

		/// <summary>
		/// The first enabled camera tagged "MainCamera". Every Unity scene of the game has one; as
		/// scenes are not authored here, one is made in the active scene ("Main Camera", at z = -10 as
		/// Unity places it) when none exists, so it goes away with the scene like the real one.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				}
				var go = new GameObject("Main Camera");
				go.tag = "MainCamera";
				go.transform.position = new Vector3(0f, 0f, -10f);
				return go.AddComponent<Camera>();
			}
		}

		static float PixelsPerUnit { get { return Screen.height / (2f * OrthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				(position.x - c.x) * PixelsPerUnit + Screen.width / 2f,
				(position.y - c.y) * PixelsPerUnit + Screen.height / 2f,
				position.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(
				(position.x - Screen.width / 2f) / PixelsPerUnit + c.x,
				(position.y - Screen.height / 2f) / PixelsPerUnit + c.y,
				position.z + c.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}
	}
}
