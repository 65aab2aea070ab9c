// Stand-in for Unity's UnityEngine.Rigidbody2D: no physics step runs; the body (mass 1) keeps its velocity, forces
// change it, and its position is its transform's.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }

		public Vector2 position { get { return transform.position; } }

		/// <summary>A force applied over one fixed step changes the velocity by force * step (mass 1).</summary>
		public void AddForce(Vector2 force)
		{
			velocity += force * Time.fixedDeltaTime;
		}

		/// <summary>Puts the body to rest.</summary>
		public void Sleep()
		{
			velocity = Vector2.zero;
		}
	}
}
