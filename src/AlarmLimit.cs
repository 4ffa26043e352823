namespace TView
{
    /// <summary>
    /// Which limit a reading is past: over the high one, under the low one, or neither.
    /// </summary>
    public enum AlarmLimit
    {
        NEITHER,
        HIGH,
        LOW
    }
}
