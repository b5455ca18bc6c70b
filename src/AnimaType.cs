namespace Architecture
{
    /// <summary>
    /// Chooses between Animator-driven and tween-driven animation.
    /// </summary>
    public enum AnimaType
    {
        ANIMATOR,
        TWEEN,
    }
}
