namespace Architecture
{
	/// <summary>
	/// Names six directions: forward and backward plus up, right, down and left.
	/// </summary>
	public enum Direction
	{
		FORWARD,
		BACKWARD,
		UP,
		RIGHT,
		DOWN,
		LEFT,
	}
}
