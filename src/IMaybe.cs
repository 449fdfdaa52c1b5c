namespace Utilities
{
    /// <summary>
    /// An optional value: a union whose error side carries nothing.
    /// </summary>
    public interface IMaybe : IUnion
    {
    }
}
