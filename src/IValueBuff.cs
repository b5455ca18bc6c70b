namespace Architecture
{
    /// <summary>
    /// Internal contract for buffs carrying an integer value.
    /// </summary>
    internal interface IValueBuff
    {
        /// <summary>
        /// Retrieves the value of the buff.
        /// </summary>
        /// <returns>The value of the buff.</returns>
        int GetValue();
    }
}
