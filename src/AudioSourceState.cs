namespace Architecture
{
	/// <summary>
	/// Names four audio source states, from not playing through paused and playing to destroying.
	/// </summary>
	public enum AudioSourceState
	{
		NOT_PLAYING,
		PAUSED,
		PLAYING,
		DESTROYING
	}
}
