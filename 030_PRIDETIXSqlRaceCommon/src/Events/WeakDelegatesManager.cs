/*
 * Keeps delegate references and invokes each live target with the same arguments, purging entries
 * whose Target is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 
namespace PRIDETIX.SqlRace.Common.Events
{
    internal class WeakDelegatesManager
    {
        private readonly List<DelegateReference> listeners = new List<DelegateReference>();
 
        public void AddListener(Delegate listener)
        {
            listeners.Add(new DelegateReference(listener, false));
        }
 
        public void RemoveListener(Delegate listener)
        {
            listeners.RemoveAll(reference =>
            {
                Delegate target = reference.Target;
                // Removes every copy of the listener along with dead entries. A null listener
                // throws here.
                return listener.Equals(target) || (target == null);
            });
        }

        public void Raise(params object[] args)
        {
            listeners.RemoveAll(listener => listener.Target == null);
            
            // ToList snapshots the list so handlers may change it mid-loop. A handler exception
            // stops the remaining calls.
            foreach (var @delegate in listeners.ToList()
                .Select(listener => listener.Target)
                .Where(listener => listener != null))
            {
                @delegate.DynamicInvoke(args);
            }
        }
    }
}
