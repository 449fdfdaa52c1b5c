namespace Utilities
{
    /// <summary>
    /// Either a value or an error; HasValue tells which side is meaningful.
    /// </summary>
    public interface IUnion
    {
        bool HasValue { get; }
        object Value { get; }
        object Error { get; }
    }
}
