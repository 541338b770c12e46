/*
 * Service-locator contract extending IServiceProvider with typed and untyped lookups, optionally
 * by key, and retrieval of every registered instance of a type; the delegate type returns the
 * current locator.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.IoC
{
	internal interface IServiceLocator : IServiceProvider
    { 
         object GetInstance(Type serviceType);
         object GetInstance(Type serviceType, string key);
         IEnumerable<object> GetAllInstances(Type serviceType);

         TService GetInstance<TService>();
         TService GetInstance<TService>(string key);
         IEnumerable<TService> GetAllInstances<TService>();
    }

    internal delegate IServiceLocator ServiceLocatorProvider();
}
