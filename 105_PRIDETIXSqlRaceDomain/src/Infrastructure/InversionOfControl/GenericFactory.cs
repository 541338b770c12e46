/*
 * Maps keys to parameterless constructors of TBase subtypes; Register a key first, then each
 * Create call for it builds a new instance.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    internal class GenericFactory<TKey, TBase>
    {
        private delegate TBase CreateHandler();
        private readonly Dictionary<TKey, CreateHandler> products = new Dictionary<TKey, CreateHandler>();

        public void Register<T>(TKey key) where T : TBase, new()
        {
            // Add throws ArgumentException if the key is already registered.
            products.Add(key, Constructor<T>);
        }

        public TBase Create(TKey key)
        {
            // An unregistered key throws KeyNotFoundException.
            return products[key]();
        } 

        private TBase Constructor<T>() where T : TBase, new()
        {
            return new T();
        }
    }
}
