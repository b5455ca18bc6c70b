namespace Architecture
{
    /// <summary>
    /// Window lifecycle with the in-between opening and closing states.
    /// </summary>
    public enum ViewState
    {
        CLOSED,
        OPENING,
        OPENED,
        CLOSING
    }
}
