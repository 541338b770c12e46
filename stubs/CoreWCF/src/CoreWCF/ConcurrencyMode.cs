// Stand-in for CoreWCF.ConcurrencyMode (CoreWCF.Primitives): whether a service instance takes calls one at a time.
namespace CoreWCF
{
    public enum ConcurrencyMode
    {
        Single,
        Reentrant,
        Multiple
    }
}
