/*
 * Declares the COM-visible contract for one display addressed by ObjectId: reading it and its
 * parameters, getting and setting display and parameter properties as Value objects, associating a
 * set, locking, renaming, pausing and removal.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("1D42005D-33E8-48F6-B75C-3A2FBBA0E68B")]
    public interface IDisplayServiceClient
    {
        DisplayParameter AddDisplayParameter(ObjectId displayId, string parameterIdentifier);

        void AssociateSetToDisplay(ObjectId displayId, ObjectId setId);

        void CycleDisplayXAxisMapping(ObjectId displayId);

        Display GetDisplay(ObjectId displayId);

        /// <summary>
        /// A display parameter can be addressed in two ways, by its identifier string or by an
        /// instance ObjectId, and the Remove overloads below follow the same split.
        /// </summary>
        DisplayParameter GetDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier);

        Property[] GetDisplayParameterProperties(ObjectId displayId, string parameterIdentifier);

        Value GetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName);

        DisplayParameter[] GetDisplayParameters(ObjectId displayId);

        Property[] GetDisplayProperties(ObjectId displayId);

        Value GetDisplayPropertyValue(ObjectId displayId, string propertyName);

        TimeBase GetDisplayTimeBase(ObjectId displayId);

        void RemoveDisplay(ObjectId displayId);

        void RemoveDisplayParameter(ObjectId displayId, string parameterIdentifier);

        void RemoveDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier);

        void RenameDisplay(ObjectId displayId, string name);

        void SetDisplayLockedToCurrentAssociation(ObjectId displayId, bool isLockedToCurrentAssociation);

        /// <summary>
        /// Setters take a property name and a Value, and the getters above return the same Value
        /// type, so a value that was read can be written back unchanged.
        /// </summary>
        void SetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName, Value propertyValue);

        void SetDisplayPropertyValue(ObjectId displayId, string propertyName, Value propertyValue);

        void TogglePause(ObjectId displayId);
    }
}
