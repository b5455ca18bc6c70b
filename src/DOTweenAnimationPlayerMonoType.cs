namespace Architecture
{
	/// <summary>
	/// Names DOTween animation player kinds; slide is the only one.
	/// </summary>
	public enum DOTweenAnimationPlayerMonoType
	{
		SLIDE,
	}
}
