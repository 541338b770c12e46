/*
 * Store of constants that hands out ConstantObject instances by name and exposes added, removed
 * and replaced events. Definitions come in through AddOrReplace, either singly or as a sequence.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IConstantsStore
    {
        event EventHandler<ConstantAddedEventArgs> ConstantAdded;

        event EventHandler<ConstantRemovedEventArgs> ConstantRemoved;

        event EventHandler<ConstantReplacedEventArgs> ConstantReplaced;

        void AddOrReplace(IEnumerable<IConstantDefinition> constantDefinitions);

        void AddOrReplace(IConstantDefinition constantDefinition);

        bool Contains(string constantName);

        /// <summary>
        /// Lookup is by constant name; Contains checks for the name separately.
        /// </summary>
        ConstantObject GetConstantObject(string constantName);

        bool Remove(string name);
    }
}
