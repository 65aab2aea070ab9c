namespace Spine {
	//! Interface for skeleton components which can be updated in the Skeleton.update method.
	//!
	//! This includes all constraint types and path attachments.
	public interface IUpdatable {
		/// <summary>
		/// Takes no time or arguments, so implementers read all inputs from their own state.
		/// </summary>
		void Update ();
	}
}
