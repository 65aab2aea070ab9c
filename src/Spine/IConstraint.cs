namespace Spine {
	//! Interface for all constraints.
	public interface IConstraint : IUpdatable {
		/** The ordinal of this constraint for sorting. <see cref="Skeleton.UpdateCache()"/> */
		int Order { get; }
	}

}
