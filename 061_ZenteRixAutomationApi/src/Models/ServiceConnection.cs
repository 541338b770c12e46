using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// Connection description for COM and service clients.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IServiceConnection))]
    [DataContract]
    [Guid("ABD35975-3B49-455E-8D18-7F310FE348D8")]
    [ProgId("ATLAS10.Models.ServiceConnection")]
    public sealed class ServiceConnection : ModelBase, IServiceConnection
    {
        /// <summary>
        ///     Creates a new instance of the <see cref="ServiceConnection" /> class.
        /// </summary>
        public ServiceConnection()
        {
        }

        /// <summary>
        ///     Creates a new instance of the <see cref="ServiceConnection" /> class.
        /// </summary>
        /// <param name="identifier">The connection identifier.</param>
        /// <param name="friendlyName">The connection friendly name.</param>
        /// <param name="state">The connection state.</param>
        public ServiceConnection(ObjectId identifier, string friendlyName, ConnectionState state)
        {
            // Values are stored as given; no validation or null check happens here.
            Id = identifier;
            FriendlyName = friendlyName;
            State = state;
        }

        /// <summary>
        /// Unlike most models, no default is set, so FriendlyName and Id are null after the
        /// parameterless constructor.
        /// </summary>
        [DataMember]
        public string FriendlyName { get; set; }

        [DataMember]
        public ObjectId Id { get; set; }

        [DataMember]
        public ConnectionState State { get; set; }

        /// <summary>
        /// Built with the parameterless constructor, so FriendlyName and Id are null and State is
        /// the enum's zero value.
        /// </summary>
        public static readonly ServiceConnection Empty = new();
    }
}
