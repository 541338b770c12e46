/*
 * Declares P/Invoke entry points into the native dk2win32.dll and, for five of its functions,
 * dk2win64.dll, with no managed logic. Both sets share export names and differ only in the library
 * loaded. A native DLL loads only into a process of matching bitness and is resolved on the first
 * call, so callers must pick the set matching the process.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RENVINIX.LicenceRoutines.Licence
{
    internal class DK2
    {
        /// <summary>
        /// By default, the native Win32 BOOL result is marshaled as a 4-byte value into bool.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2DriverInstalled")]
        public static extern bool DriverInstalled();

        /// <summary>
        /// Byte arrays reach native code as bare pointers with no length, so the caller must size
        /// them.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "FindDK2")]
        public static extern UInt16 Find([MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey);

        /// <summary>
        /// ByteCout is the only size information the native side receives for RandBuffer.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadRandomNumbers")]
        public static extern void ReadRandomNumbers(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, UInt16 Seed, [MarshalAs(UnmanagedType.LPArray)] byte[] RandBuffer, UInt16 ByteCout);

        [DllImport("dk2win32.dll", EntryPoint = "DK2ThroughEncryption")]
        public static extern void ThroughEncryption(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, UInt16 Seed, [MarshalAs(UnmanagedType.LPArray)] byte[] EncBuffer, UInt16 ByteCout);

        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadMemory")]
        public static extern void ReadMemory(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, UInt16 Seed, UInt16 Address, [MarshalAs(UnmanagedType.LPArray)] byte[] ReadMemoryBuffer, UInt16 ByteCout);

        /// <summary>
        /// It differs from ReadMemory only by the trailing DK2Password array.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2WriteMemory")]
        public static extern void WriteMemory(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, UInt16 Seed, UInt16 Address, [MarshalAs(UnmanagedType.LPArray)] byte[] WriteMemoryBuffer, UInt16 ByteCout, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Password);

        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadDownCounter")]
        public static extern void ReadDownCounter(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DownCounter);

        [DllImport("dk2win32.dll", EntryPoint = "DK2DecrementDownCounter")]
        public static extern void DecrementDownCounter(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id);

        /// <summary>
        /// The UInt32 counter is marshaled as UnmanagedType.U8, an 8-byte unsigned integer on the
        /// native side.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2RestartDownCounter")]
        public static extern void RestartDownCounter(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.U8)] UInt32 DownCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] Password);

        [DllImport("dk2win32.dll", EntryPoint = "DK2ReadDUSN")]
        public static extern void ReadDUSN(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] Password, [MarshalAs(UnmanagedType.LPArray)] byte[] RollOverCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSN);

        [DllImport("dk2win32.dll", EntryPoint = "DK2GetFlags")]
        public static extern uint GetFlags(ushort thePortNumber, [MarshalAs(UnmanagedType.LPArray)] byte[] theID);

        /// <summary>
        /// Many calls above return void, and Success and GetLastError are parameterless calls that
        /// return a result the caller can test afterwards.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2Success")]
        public static extern bool Success();

        [DllImport("dk2win32.dll", EntryPoint = "DK2Encode")]
        public static extern UInt16 Encode([MarshalAs(UnmanagedType.LPArray)] byte[] lpData, UInt16 wData, [MarshalAs(UnmanagedType.LPArray)] byte[] lpEncodedData, UInt16 wEncodedData);

        [DllImport("dk2win32.dll", EntryPoint = "DK2Decode")]
        public static extern UInt16 Decode([MarshalAs(UnmanagedType.LPArray)] byte[] lpData, [MarshalAs(UnmanagedType.LPArray)] byte[] lpDecode);

        [DllImport("dk2win32.dll", EntryPoint = "DK2GetLastError")]
        public static extern UInt32 GetLastError();

        /// <summary>
        /// The marshaler sizes the native buffer from the StringBuilder's capacity, so that
        /// capacity must cover usLength characters.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2FormatError")]
        public static extern UInt32 FormatError(UInt32 dwError, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpError, UInt16 usLength);

        /// <summary>
        /// Neither output StringBuilder has a length argument, so its capacity alone bounds what
        /// native code can write.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "DK2GetServerName")]
        public static extern UInt16 GetServerName(UInt16 DataReg, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpServerName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpMachineName);

        [DllImport("dk2win32.dll", EntryPoint = "FindFirstDK2")]
        public static extern UInt16 FindFirstDK2([MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Memory, UInt16 wPortType, bool fNetworkLogout);

        /// <summary>
        /// It takes no arguments, so any search position it continues from is held inside the
        /// native library after FindFirstDK2.
        /// </summary>
        [DllImport("dk2win32.dll", EntryPoint = "FindNextDK2")]
        public static extern UInt16 FindNextDK2();

        /// <summary>
        /// No other function has a 64-bit wrapper in this class.
        /// </summary>
        [DllImport("dk2win64.dll", EntryPoint = "DK2DriverInstalled")]
        public static extern bool DriverInstalled_64();

        [DllImport("dk2win64.dll", EntryPoint = "DK2ReadDUSN")]
        public static extern void ReadDUSN_64(UInt16 DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] Password, [MarshalAs(UnmanagedType.LPArray)] byte[] RollOverCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSN);

        [DllImport("dk2win64.dll", EntryPoint = "FindDK2")]
        public static extern UInt16 Find_64([MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey);

        [DllImport("dk2win64.dll", EntryPoint = "FindFirstDK2")]
        public static extern UInt16 FindFirstDK2_64([MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Memory, UInt16 wPortType, bool fNetworkLogout);

        [DllImport("dk2win64.dll", EntryPoint = "FindNextDK2")]
        public static extern UInt16 FindNextDK2_64();
    }
}
