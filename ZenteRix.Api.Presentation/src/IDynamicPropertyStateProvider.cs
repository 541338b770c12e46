using System.Collections;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A properties object whose properties' state in the property grid is decided at run time.
    /// </summary>
    public interface IDynamicPropertyStateProvider
    {
        bool GetPropertyCanMakeGlobal(string propertyName);

        bool GetPropertyHasStandardValues(string propertyName);

        bool GetPropertyReadOnly(string propertyName);

        IEnumerable GetPropertyStandardValues(string propertyName);

        IEnumerable GetPropertyTextConversions();

        bool GetPropertyVisible(string propertyName);
    }
}
