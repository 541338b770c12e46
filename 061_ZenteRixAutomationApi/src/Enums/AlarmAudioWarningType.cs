/*
 * COM-visible alarm audio warning kinds with fixed values; the zero default is None.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("704CD1CD-CD4E-43C3-BBC8-45C1D1886525")]
    public enum AlarmAudioWarningType
    {
        None = 0,
        TextToSpeech = 1,
        SoundEffect = 2
    }
}
