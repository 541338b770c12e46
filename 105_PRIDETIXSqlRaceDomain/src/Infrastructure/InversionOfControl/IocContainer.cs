/*
 * Keeps three lookup tables: named instances keyed by a name and contract pair,
 * contract-to-implementation type mappings, and factories keyed by contract. Resolving a contract
 * checks them in that order. When neither an instance nor a factory matches, it reflects on the
 * mapped type's first public constructor and fills each parameter recursively, passing the name,
 * session context or connection context down to dependencies. Context-scoped instances share the
 * instance table, with the context key used as the name, so DiscardInstancesForContext can remove
 * and dispose them together. Dispose disposes each stored instance that is disposable.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

internal class IocContainer : IIocContainer
{
    /// <summary>
    /// Taken only by ResolveAll and DiscardInstancesForContext, so those two exclude each other;
    /// registrations and Resolve calls do not take it.
    /// </summary>
    private readonly object locker = new();

    private readonly ConcurrentDictionary<Type, Type> registeredTypes;
    /// <summary>
    /// The string half of the key is string.Empty for unnamed registrations, or a context key, so
    /// one contract can hold a separate instance per name or context.
    /// </summary>
    private readonly ConcurrentDictionary<KeyValuePair<string, Type>, object> registeredInstances;
    /// <summary>
    /// Keyed by contract alone, so a factory ignores the name or context and runs on every resolve
    /// that finds no matching instance.
    /// </summary>
    private readonly ConcurrentDictionary<Type, Func<IIocContainer, object>> registeredFactories;

    private bool disposed;

    public IocContainer()
    {
        registeredTypes = new ConcurrentDictionary<Type, Type>();
        registeredInstances = new ConcurrentDictionary<KeyValuePair<string, Type>, object>();
        registeredFactories = new ConcurrentDictionary<Type, Func<IIocContainer, object>>();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposed flag makes repeat calls return at once; with disposing false only the flag is
    /// set.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            // Instances are disposed but left in the table.
            registeredInstances.ForEach(x =>
            {
                DisposeInstance(x.Value);
            });
        }

        disposed = true;
    }

    /// <summary>
    /// Dispose if disposable
    /// </summary>
    private static void DisposeInstance(object obj)
    {
        (obj as IDisposable).SafeDispose();
    }

    /// <inheritdoc />
    public void RegisterType<TFrom, TTo>()
        where TTo : TFrom
    {
        Type from = typeof (TFrom);
        Type to = typeof (TTo);

        // A later registration for the same contract replaces the earlier mapping.
        registeredTypes[@from] = to;
    }

    /// <inheritdoc />
    public void RegisterInstance<TInterface>(TInterface instance)
    {
        Type contract = typeof (TInterface);

        // Replaces any earlier unnamed instance for this contract without disposing the old one.
        registeredInstances[new KeyValuePair<string, Type>(string.Empty, contract)] = instance;
    }

    /// <inheritdoc />
    public void RegisterInstance<TInterface>(string name, TInterface instance)
    {
        Type contract = typeof (TInterface);

        registeredInstances[new KeyValuePair<string, Type>(name, contract)] = instance;
    }

    /// <inheritdoc />
    public T Resolve<T>()
    {
        return (T)Resolve(typeof (T), string.Empty);
    }

    /// <summary>
    /// Order is exact instance, then factory, then construction from the registered type;
    /// constructed objects are not stored, so that path yields a new object on each call. If none
    /// applies, GetImplementationType throws ArgumentException.
    /// </summary>
    private object Resolve(Type contract, string name)
    {
        /*
         * Can we resolve the contract to an instance.
         */ 
        if (registeredInstances.TryGetValue(new KeyValuePair<string, Type>(name, contract), out object instance))
        {
            return instance;
        }

        /*
        * Can we resolve the contract to a factory method.
        */
        if (registeredFactories.TryGetValue(contract, out Func<IIocContainer, object> instanceFactory))
        {
            return instanceFactory(this);
        }

        Type concreteType = GetImplementationType(contract);

        ConstructorInfo constructor = concreteType.GetConstructors()[0];

        ParameterInfo[] constructorParams = constructor.GetParameters();

        if (constructorParams.Length == 0)
        {
            return Activator.CreateInstance(concreteType);
        }

        var iocConstructorParams = new List<object>(constructorParams.Length);

        // Every string parameter receives the resolve name. Example: Resolve<IFoo>("car1") with
        // constructor (string id, IBar bar) passes "car1" as id and resolves IBar under "car1"; an
        // IBar registered only without a name is not found there and falls through to a factory or
        // type mapping.
        foreach (ParameterInfo param in constructorParams)
        {
            if (param.ParameterType == typeof(string))
            {
                iocConstructorParams.Add(name);
            }
            else
            {
                iocConstructorParams.Add(Resolve(param.ParameterType, name));
            }
        }

        return constructor.Invoke(iocConstructorParams.ToArray());
    }
    
    /// <inheritdoc />
    public T Resolve<T>(string name)
    {
        return (T)Resolve(typeof (T), name);
    }

    /// <inheritdoc />
    public IEnumerable<T> ResolveAll<T>()
    {
        // Because this is an iterator, the lock is held from the first MoveNext until enumeration
        // finishes or the enumerator is disposed.
        lock (locker)
        {
            Type contractType = typeof(T);

            // The match is on the contract key or the exact runtime type of each instance, so
            // instances of types derived from T registered under other contracts are left out.
            // The list is copied before yielding.
            var matches = registeredInstances.Where(x => x.Key.Value == contractType || x.Value.GetType() == contractType).ToList();

            foreach (var match in matches)
            {
                yield return (T)match.Value;
            }
        }
    }

    /// <inheritdoc />
    public void RegisterFactory<T>(Func<IIocContainer, object> instanceFactory)
    {
        // Replaces any factory registered earlier for T.
        registeredFactories[typeof(T)] = instanceFactory;
    }

    private Type GetImplementationType(Type contract)
    {
        if (!registeredTypes.TryGetValue(contract, out Type implementationType))
        {
            throw new ArgumentException($"Could not resolve contract of type {contract}");
        }

        return implementationType;
    }

    /// <inheritdoc />
    public T Resolve<T>(SessionContext sessionContext)
    {
        return (T)Resolve(typeof(T), sessionContext);
    }

    /// <summary>
    /// Same order as the name overload, but instances are looked up under context.GetContextKey().
    /// SessionContext parameters get the context itself, ConnectionContextBase parameters get its
    /// ConnectionContext, and all other parameters resolve recursively with the same session
    /// context.
    /// </summary>
    private object Resolve(Type contract, SessionContext context)
    {
        /*
        * Can we resolve the contract to an instance.
        */
        if (registeredInstances.TryGetValue(new KeyValuePair<string, Type>(context.GetContextKey(), contract), out object instance))
        {
            return instance;
        }

        /*
        * Can we resolve the contract to a factory method.
        */
        if (registeredFactories.TryGetValue(contract, out Func<IIocContainer, object> instanceFactory))
        {
            return instanceFactory(this);
        }

        Type concreteType = GetImplementationType(contract);

        ConstructorInfo constructor = concreteType.GetConstructors()[0];

        ParameterInfo[] constructorParams = constructor.GetParameters();

        if (constructorParams.Length == 0)
        {
            return Activator.CreateInstance(concreteType);
        }

        var iocConstructorParams = new List<object>(constructorParams.Length);

        foreach (ParameterInfo param in constructorParams)
        {
            if (param.ParameterType == typeof(SessionContext))
            {
                iocConstructorParams.Add(context);
            }
            else if (param.ParameterType == typeof(ConnectionContextBase))
            {
                iocConstructorParams.Add(context.ConnectionContext);
            }
            else
            {
                iocConstructorParams.Add(Resolve(param.ParameterType, context));
            }
        }

        return constructor.Invoke(iocConstructorParams.ToArray());
    }

    /// <inheritdoc />
    public T Resolve<T>(ConnectionContextBase context)
    {
        return (T)Resolve(typeof(T), context);
    }

    private object Resolve(Type contract, ConnectionContextBase context)
    {
        /*
        * Can we resolve the contract to an instance.
        */
        if (registeredInstances.TryGetValue(new KeyValuePair<string, Type>(context.GetContextKey(), contract), out object instance))
        {
            return instance;
        }

        /*
        * Can we resolve the contract to a factory method.
        */
        if (registeredFactories.TryGetValue(contract, out Func<IIocContainer, object> instanceFactory))
        {
            return instanceFactory(this);
        }

        Type concreteType = GetImplementationType(contract);

        ConstructorInfo constructor = concreteType.GetConstructors()[0];

        ParameterInfo[] constructorParams = constructor.GetParameters();

        if (constructorParams.Length == 0)
        {
            return Activator.CreateInstance(concreteType);
        }

        var iocConstructorParams = new List<object>(constructorParams.Length);

        foreach (ParameterInfo param in constructorParams)
        {
            // Parameters of both context types receive this same connection context object.
            if (param.ParameterType == typeof(ConnectionContextBase) || param.ParameterType == typeof(SessionContext))
            {
                iocConstructorParams.Add(context);
            }
            else
            {
                iocConstructorParams.Add(Resolve(param.ParameterType, context));
            }
        }

        return constructor.Invoke(iocConstructorParams.ToArray());
    }

    /// <inheritdoc />
    public void DiscardInstancesForContext(string contextKey)
    {
        // ConcurrentDictionary allows TryRemove while it is being enumerated. Only an instance
        // this loop actually removed is disposed, so an entry removed elsewhere meanwhile is not
        // disposed here.
        lock (locker)
        {
            foreach (var kvp in registeredInstances)
            {
                if (kvp.Key.Key != contextKey)
                {
                    continue;
                }

                if (registeredInstances.TryRemove(kvp.Key, out object instance))
                {
                    DisposeInstance(instance);
                }
            }
        }
    }
}
