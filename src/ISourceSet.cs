namespace Utilities
{
    /// <summary>
    /// Produces a live set each time it is asked; the caller disposes what it produced.
    /// </summary>
    public interface ISourceSet<out T>
    {
        IDisposableSet<T> Produce();
    }
}
