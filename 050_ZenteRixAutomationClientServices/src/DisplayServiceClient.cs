/*
 * Gives COM and .NET callers access to display operations through a thin client. Every public
 * method passes its arguments unchanged to AutomationService, which is inherited from
 * AutomationServiceClientNoCallbackBase with IDisplayService as the contract, and returns that
 * call's result without checks, caching or conversion. A display is addressed by its ObjectId. Its
 * parameters are addressed either by a string identifier or by an instance ObjectId, and both
 * forms sit side by side. The COM attributes fix the identity COM clients bind to: the ProgId, the
 * Guid, and IDisplayServiceClient as the only exposed interface.
 */
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="DisplayServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDisplayServiceClient))]
    [ProgId("ATLAS10.DisplayServiceClient")]
    [Guid("1398BF21-B906-41C9-88FC-BB3D00B1D7FA")]
    public sealed class DisplayServiceClient : AutomationServiceClientNoCallbackBase<DisplayServiceClient, IDisplayService>, IDisplayServiceClient
    {
        /// <summary>
        /// Returns whatever Display the service reports for displayId; nothing here catches errors,
        /// so a service exception reaches the caller as is.
        /// </summary>
        public Display GetDisplay(ObjectId displayId)
        {
            return AutomationService.GetDisplay(displayId);
        }
        /// <summary>
        /// Forwards the display id first and the set id second; the lock set by
        /// SetDisplayLockedToCurrentAssociation refers to this association.
        /// </summary>
        public void AssociateSetToDisplay(ObjectId displayId, ObjectId setId)
        {
            AutomationService.AssociateSetToDisplay(displayId, setId);
        }
        /// <summary>
        /// Adds the parameter named by its string identifier and returns the DisplayParameter the
        /// service reports for it.
        /// </summary>
        public DisplayParameter AddDisplayParameter(ObjectId displayId, string parameterIdentifier)
        {
            return AutomationService.AddDisplayParameter(displayId, parameterIdentifier);
        }
        /// <summary>
        /// Addresses the parameter by its instance ObjectId instead of its string identifier;
        /// RemoveDisplayParameterById takes the same kind of key.
        /// </summary>
        public DisplayParameter GetDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier)
        {
            return AutomationService.GetDisplayParameterById(displayId, parameterInstanceIdentifier);
        }
        public Property[] GetDisplayParameterProperties(ObjectId displayId, string parameterIdentifier)
        {
            return AutomationService.GetDisplayParameterProperties(displayId, parameterIdentifier);
        }
        /// <summary>
        /// Reads one property of one parameter on one display; SetDisplayParameterPropertyValue
        /// writes the same property using the same three keys plus a Value.
        /// </summary>
        public Value GetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName)
        {
            return AutomationService.GetDisplayParameterPropertyValue(displayId, parameterIdentifier, propertyName);
        }
        public DisplayParameter[] GetDisplayParameters(ObjectId displayId)
        {
            return AutomationService.GetDisplayParameters(displayId);
        }
        /// <summary>
        /// Lists the display's own properties, as distinct from the per-parameter properties
        /// returned by GetDisplayParameterProperties.
        /// </summary>
        public Property[] GetDisplayProperties(ObjectId displayId)
        {
            return AutomationService.GetDisplayProperties(displayId);
        }
        public Value GetDisplayPropertyValue(ObjectId displayId, string propertyName)
        {
            return AutomationService.GetDisplayPropertyValue(displayId, propertyName);
        }
        public TimeBase GetDisplayTimeBase(ObjectId displayId)
        {
            return AutomationService.GetDisplayTimeBase(displayId);
        }
        public void RemoveDisplay(ObjectId displayId)
        {
            AutomationService.RemoveDisplay(displayId);
        }
        public void RenameDisplay(ObjectId displayId, string name)
        {
            AutomationService.RenameDisplay(displayId, name);
        }
        public void SetDisplayLockedToCurrentAssociation(ObjectId displayId, bool isLockedToCurrentAssociation)
        {
            AutomationService.SetDisplayLockedToCurrentAssociation(displayId, isLockedToCurrentAssociation);
        }
        public void SetDisplayPropertyValue(ObjectId displayId, string propertyName, Value propertyValue)
        {
            AutomationService.SetDisplayPropertyValue(displayId, propertyName, propertyValue);
        }
        public void SetDisplayParameterPropertyValue(ObjectId displayId, string parameterIdentifier, string propertyName, Value propertyValue)
        {
            AutomationService.SetDisplayParameterPropertyValue(displayId, parameterIdentifier, propertyName, propertyValue);
        }
        /// <summary>
        /// Takes no target state, only the display id, so reaching a given pause state means
        /// knowing the current one first.
        /// </summary>
        public void TogglePause(ObjectId displayId)
        {
            AutomationService.TogglePause(displayId);
        }
        /// <summary>
        /// Passes no target mapping, so the service picks the next mapping, and a given mapping may
        /// take several calls to reach.
        /// </summary>
        public void CycleDisplayXAxisMapping(ObjectId displayId)
        {
            AutomationService.CycleDisplayXAxisMapping(displayId);
        }
        /// <summary>
        /// Removes by string identifier; use RemoveDisplayParameterById to remove by instance
        /// ObjectId instead.
        /// </summary>
        public void RemoveDisplayParameter(ObjectId displayId, string parameterIdentifier)
        {
            AutomationService.RemoveDisplayParameter(displayId, parameterIdentifier);
        }
        public void RemoveDisplayParameterById(ObjectId displayId, ObjectId parameterInstanceIdentifier)
        {
            AutomationService.RemoveDisplayParameterById(displayId, parameterInstanceIdentifier);
        }
    }
}
