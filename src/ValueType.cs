namespace Utilities
{
    /// <summary>
    /// When an IValue computes its value: at creation, on first read, or on first read under a
    /// lock.
    /// </summary>
    public enum ValueType
    {
        Eager,
        Lazy,
        Concurrent
    }
}
