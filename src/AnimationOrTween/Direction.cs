namespace AnimationOrTween
{
	/// <summary>
	/// Reverse is -1 and Forward is 1, so values work as signs.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
}
