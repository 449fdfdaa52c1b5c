/*
 * A writable property: the source's read-only Value gains a setter.
 */
namespace Utilities
{
    public interface IProperty<T> : IPropertySource<T>
    {
        new T Value { get; set; }
    }
}
