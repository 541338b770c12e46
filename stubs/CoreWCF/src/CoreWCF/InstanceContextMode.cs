// Stand-in for CoreWCF.InstanceContextMode (CoreWCF.Primitives): how many service instances serve calls.
namespace CoreWCF
{
    public enum InstanceContextMode
    {
        PerSession,
        PerCall,
        Single
    }
}
