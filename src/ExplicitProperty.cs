/*
 * Builds a property whose reads and change subscriptions come from a property source, while writes
 * go to a separate setter callback, so assigning Value changes what readers see only if the setter
 * updates that source.
 */
using System;

namespace Utilities
{

    class ExplicitProperty<T> : IProperty<T>
    {
        private readonly IPropertySource<T> _PropertySource;
        private readonly Action<T> _Setter;

        public T Value
        {
            get => _PropertySource.Value;
            set => _Setter(value);
        }

        public ExplicitProperty(IPropertySource<T> propertySource, Action<T> setter)
        {
            this._PropertySource = propertySource;
            this._Setter = setter;
        }

        public IDisposable RawSubscribe(Action rawObserver) => _PropertySource.RawSubscribe(rawObserver);
    }
}
