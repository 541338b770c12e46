/*
 * Finds the model descriptors contained in a given reflection Assembly.
 */
using System.Collections.Generic;
using System.Reflection;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelDescriptorDiscovery
{
    IEnumerable<IModelDescriptor> FindModelDescriptors(Assembly assembly);
}
