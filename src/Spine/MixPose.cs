namespace Spine {
	// Determines how a setup pose value is used to calculate the applied pose value when the
	/// values are mixed with another pose. See e.g. <see cref="PathConstraintMixPosition"/>,
	/// <see cref="PathConstraintMixRotation"/> and <see cref="PathConstraintMixScale"/>.
	public enum MixPose {
		/// <summary>
		/// Setup is 0, so an unset pose value means Setup.
		/// </summary>
		Setup,
		Current,
		CurrentLayered,
	}
}
