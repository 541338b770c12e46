using System;
using System.Windows.Forms;
using ZenteRix.Plugins.PCUDash.Models;

namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Wraps a Windows Forms simulator control. It is disposable because it owns that control, so
    /// whoever creates it must dispose it. Call LoadSettings before any update call so that the
    /// source and output names it returns are known. UpdateCANData receives a raw bus frame: the
    /// identifier plus its payload bytes. SetLedStatusParameter returns a bool, which lets a caller
    /// see whether the simulator took the LED status name.
    /// </summary>
    public interface IPcuDashSimulator : IDisposable
    {
        /// <summary>
        /// The reference to the WinForm simulator control object
        /// </summary>
        Control Simulator { get; }

        /// <summary>
        /// Loads the selected file and its parameters into the simulator
        /// </summary>
        /// <param name="file">The raw capture file location</param>
        /// <param name="ledStatusParameter">LED status parameter name</param>
        /// <returns>The source and output parameters contained within the file</returns>
        RawData LoadSettings(string file, string ledStatusParameter);
        
        /// <summary>
        /// Simulates the source parameter 
        /// </summary>
        /// <param name="parameterName">Source parameter name</param>
        /// <param name="value">Source parameter value</param>
        void UpdateSourceParameter(string parameterName, double value);

        /// <summary>
        /// Simulates the Output parameter 
        /// </summary>
        /// <param name="parameterName">Output parameter name</param>
        /// <param name="value">Output parameter value</param>
        void UpdateOutputParameter(string parameterName, double value);
        
        /// <summary>
        /// Simulate CAN ID's and their corresponding payload
        /// </summary>
        /// <param name="canId">CAN ID</param>
        /// <param name="payload">CAN payload</param>
        void UpdateCANData(uint canId, byte[] payload);

        /// <summary>
        /// Sets the LED status parameter name for a simulator. This is not applicable for all simulators
        /// </summary>
        /// <param name="ledStatusParameter">LED status parameter name</param>
        public bool SetLedStatusParameter(string ledStatusParameter);
    }
}
