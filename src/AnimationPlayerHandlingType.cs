namespace Architecture
{
	/// <summary>
	/// Chooses whether an animation player is driven by DOTween or by an Animator.
	/// </summary>
	public enum AnimationPlayerHandlingType
	{
		DO_TWEEN,
		ANIMATOR,
	}
}
