/*
 * Declares managed entry points into the native dk2win32.dll library so other code can call its
 * exports as static methods. Each declaration names its export through EntryPoint, so managed
 * names can differ from native ones, and none sets CharSet, CallingConvention or SetLastError, so
 * the defaults apply. Byte arrays reach the native side as bare pointers and strings as ANSI
 * buffers filled through StringBuilder, so callers must allocate and size every buffer before a
 * call. The class has no fields, so any state carried between calls lives in the native library.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal class DK2
    {
        /// <summary>
        /// The bool return uses default Win32 BOOL marshalling: four bytes, with any nonzero value
        /// read as true.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2DriverInstalled")]
        public static extern bool DriverInstalled();

        /// <summary>
        /// Both arrays are blittable, so the marshaller pins them and passes their addresses, which
        /// lets native writes land in the caller's arrays. No length goes with them, so each must
        /// already be as large as the library expects.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "FindDK2")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern ushort Find(
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2PKey);

        /// <summary>
        /// RandBuffer arrives as a bare pointer, so ByteCout is the only size the native side sees
        /// and should not exceed RandBuffer.Length. As a ushort, it caps one call at 65535 bytes.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadRandomNumbers")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern void ReadRandomNumbers(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            ushort Seed,
            [MarshalAs(UnmanagedType.LPArray)]byte[] RandBuffer,
            ushort ByteCout);
        
        /// <summary>
        /// Shares the register, identifier, seed, buffer and count layout of ReadRandomNumbers, so
        /// the same sizing rule applies to EncBuffer.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2ThroughEncryption")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern void ThroughEncryption(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            ushort Seed,
            [MarshalAs(UnmanagedType.LPArray)]byte[] EncBuffer,
            ushort ByteCout);

        /// <summary>
        /// Address and ByteCout are both ushort, each limited to 65535. ReadMemoryBuffer needs room
        /// for at least ByteCout bytes, for example 32 bytes when reading 32 from address 0.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadMemory")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern void ReadMemory(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            ushort Seed,
            ushort Address,
            [MarshalAs(UnmanagedType.LPArray)]byte[] ReadMemoryBuffer,
            ushort ByteCout);

        /// <summary>
        /// Matches ReadMemory apart from the trailing DK2Password array, which, like every array
        /// here, goes over as a pointer with no length.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2WriteMemory")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern void WriteMemory(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            ushort Seed,
            ushort Address,
            [MarshalAs(UnmanagedType.LPArray)]byte[] WriteMemoryBuffer,
            ushort ByteCout,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Password);

        /// <summary>
        /// Returns void, so the counter can come back only by being written in place into the
        /// pinned DownCounter array.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadDownCounter")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern void ReadDownCounter(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DownCounter);

        /// <summary>
        /// Has neither a return value nor an output array, so nothing about its outcome comes back
        /// from this call itself.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2DecrementDownCounter")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        extern public static void DecrementDownCounter(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id);

        [DllImport("dk2win32.dll", EntryPoint = "DK2RestartDownCounter")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        extern public static void RestartDownCounter(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            [MarshalAs(UnmanagedType.U8)]uint DownCounter,
            [MarshalAs(UnmanagedType.LPArray)]byte[] Password
            );

        /// <summary>
        /// Returns void, so RollOverCounter and DUSN can carry data back only by being written in
        /// place through their pinned arrays.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadDUSN")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules",
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        public static extern void ReadDUSN(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            [MarshalAs(UnmanagedType.LPArray)]byte[] Password,
            [MarshalAs(UnmanagedType.LPArray)]byte[] RollOverCounter,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DUSN
            );

        [DllImport("dk2win32.dll", EntryPoint = "DK2GetFlags")] 
        public static extern uint GetFlags(
            ushort thePortNumber, 
            [MarshalAs(UnmanagedType.LPArray)]byte[] theID);
           
        [DllImport("dk2win32.dll", EntryPoint = "DK2Success")]      
        public static extern bool Success();

        /// <summary>
        /// The ushort arguments travel beside the arrays because the native side receives only
        /// pointers and cannot learn an array's length on its own.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2Encode")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1305:FieldNamesMustNotUseHungarianNotation",
            Justification = "Reviewed. Suppression is OK here.")]
        public static extern ushort Encode(
            [MarshalAs(UnmanagedType.LPArray)]byte[] lpData,
            ushort wData,
            [MarshalAs(UnmanagedType.LPArray)]byte[] lpEncodedData,
            ushort wEncodedData);

        /// <summary>
        /// Unlike Encode, no length goes with either array, so both must already be sized for
        /// whatever the native side reads and writes.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2Decode")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1305:FieldNamesMustNotUseHungarianNotation",
            Justification = "Reviewed. Suppression is OK here.")]
        public static extern ushort Decode(
            [MarshalAs(UnmanagedType.LPArray)]byte[] lpData,
            [MarshalAs(UnmanagedType.LPArray)]byte[] lpDecode);

        /// <summary>
        /// This is the library's own export, not the Win32 GetLastError. SetLastError is unset on
        /// every import here, so Marshal.GetLastWin32Error does not capture errors from these
        /// calls.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2GetLastError")]
        public static extern uint GetLastError();

        /// <summary>
        /// The StringBuilder is marshalled as an ANSI buffer of its current capacity, so create it
        /// with at least usLength capacity before the call fills it, for example new
        /// StringBuilder(256) with usLength 256.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2FormatError")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1305:FieldNamesMustNotUseHungarianNotation",
            Justification = "Reviewed. Suppression is OK here.")]
        public static extern uint FormatError(
            uint dwError,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder lpError,
            ushort usLength);

        /// <summary>
        /// Both StringBuilder arguments become ANSI buffers sized by their capacity, and no lengths
        /// are passed, so each needs enough capacity for the full name the library writes.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2GetServerName")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1305:FieldNamesMustNotUseHungarianNotation",
            Justification = "Reviewed. Suppression is OK here.")]
        public static extern ushort GetServerName(
            ushort DataReg,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder lpServerName,
            [MarshalAs(UnmanagedType.LPStr)]StringBuilder lpMachineName);

        //Check for all DKII on all parallel and USB ports.
        [DllImport("dk2win32.dll", EntryPoint = "FindFirstDK2")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1306:FieldNamesMustBeginWithLowerCaseLetter",
            Justification = "3rd party code.")]
        [SuppressMessage(
            "Microsoft.StyleCop.CSharp.NamingRules", 
            "SA1305:FieldNamesMustNotUseHungarianNotation",
            Justification = "Reviewed. Suppression is OK here.")]
        public static extern ushort FindFirstDK2(
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2PKey,
            [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Memory,
            ushort wPortType,
            bool fNetworkLogout);

        /// <summary>
        /// Takes no buffers, so any enumeration position between this call and FindFirstDK2 has to
        /// be kept inside the native library rather than in this class.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "FindNextDK2")]
        public static extern ushort FindNextDK2();
    }
}
