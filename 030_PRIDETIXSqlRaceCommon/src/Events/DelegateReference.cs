namespace PRIDETIX.SqlRace.Common.Events
{
    using System;
    using System.Reflection;

    /// <summary>
    /// This class represents a reference to a delegate. It can be configured to keep a strong 
    /// reference to the delegate target or only keep a weak reference.
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate @delegate;
        private readonly WeakReference weakReference;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        /// <summary>
        /// Creates a new instance of <see cref="DelegateReference"/>.
        /// </summary>
        /// <param name="delegate">Delegate to track with this reference.</param>
        /// <param name="keepReferenceAlive"><see langword="True"/> if a strong reference should be kept to the delegate; 
        /// otherwise <see langword="false"/>.</param>
        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException("delegate");
            }

            if (keepReferenceAlive)
            {
                this.@delegate = @delegate;
            }
            else
            {
                // Only the target is held weakly; the method and delegate type are kept so the
                // delegate can be rebuilt while the target lives.
                this.weakReference = new WeakReference(@delegate.Target);
                this.method = @delegate.Method;
                this.delegateType = @delegate.GetType();
            }
        }

        /// <summary>
        /// Gets the target <see cref="Delegate"/> for this reference.
        /// </summary>
        public Delegate Target
        {
            get
            {
                return @delegate ?? TryGetDelegate();
            }
        }

        /// <summary>
        /// Attempts to get a reference to the <see cref="Delegate"/> pointed by this object, if the <see cref="WeakReference"/> 
        /// is not null.
        /// </summary>
        /// <returns>A reference to the <see cref="Delegate"/> or <see langword="null"/>.</returns>
        private Delegate TryGetDelegate()
        {
            // Static methods have no target to lose, so they can always be rebuilt.
            if (method.IsStatic)
            {
                return Delegate.CreateDelegate(delegateType, null, method);
            }

            object target = weakReference.Target;

            // Each read builds a new delegate instance. Null means the target has been collected.
            return target != null ? Delegate.CreateDelegate(delegateType, target, method) : null;
        }
    }
}
