using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// The run-time constant objects by name, with the definitions they were made from.
    /// </summary>
    internal sealed class ConstantsStore : IConstantsStore
    {
        private readonly Dictionary<string, IConstantDefinition> definitions = new Dictionary<string, IConstantDefinition>();
        private readonly Dictionary<string, ConstantObject> constantObjects = new Dictionary<string, ConstantObject>();

        public event EventHandler<ConstantAddedEventArgs> ConstantAdded;

        public event EventHandler<ConstantRemovedEventArgs> ConstantRemoved;

        public event EventHandler<ConstantReplacedEventArgs> ConstantReplaced;

        public void AddOrReplace(IEnumerable<IConstantDefinition> constantDefinitions)
        {
            foreach (var constantDefinition in constantDefinitions)
            {
                AddOrReplace(constantDefinition);
            }
        }

        public void AddOrReplace(IConstantDefinition constantDefinition)
        {
            // The object is made before either dictionary changes, so if its constructor throws
            // the store stays as it was.
            var constantObject = new ConstantObject(constantDefinition);
            // The old definition is read before it is overwritten; whether there was one decides
            // between the Replaced and Added events.
            definitions.TryGetValue(constantDefinition.Name, out var oldDefinition);
            definitions[constantDefinition.Name] = constantDefinition;
            // A new object every time, even for an unchanged definition; an object returned
            // earlier by GetConstantObject is no longer the stored one.
            constantObjects[constantDefinition.Name] = constantObject;

            if (oldDefinition != null)
            {
                ConstantReplaced?.Invoke(this, new ConstantReplacedEventArgs(oldDefinition, constantDefinition));
            }
            else
            {
                ConstantAdded?.Invoke(this, new ConstantAddedEventArgs(constantDefinition));
            }
        }

        public bool Contains(string constantName)
        {
            return constantObjects.ContainsKey(constantName);
        }

        public ConstantObject GetConstantObject(string constantName)
        {
            // Throws KeyNotFoundException for an unknown name; call Contains first.
            return constantObjects[constantName];
        }

        public bool Remove(string name)
        {
            if (!constantObjects.Remove(name))
            {
                return false;
            }

            // Both dictionaries always hold the same names, so whether constantObjects had the
            // name decides the result.
            definitions.Remove(name);
            ConstantRemoved?.Invoke(this, new ConstantRemovedEventArgs(name));
            return true;
        }
    }
}
