/*
 * Declares the managed bindings to the native CalvoroUsbDll library, grouped by export prefix
 * (u2l_, lin_, st_, nbl_, test_), and chooses which copy of that library the process uses. Every
 * extern method is bound by the bare file name in DLLFILE, so the runtime resolves the library on
 * the first call to any of them. Initialize builds a folder from the current directory, the
 * SimulationMode setting and the process bitness. It loads the DLL from that folder and adds the
 * folder to the DLL search path. It must therefore run before the first extern call, because the
 * first call binds to the module already loaded under that name.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using BusLink2.Properties;

namespace BusLink2.Data
{
    /// <summary>
    /// Every member is static, so the bindings are called directly on the type and share the one
    /// native module loaded into the process.
    /// </summary>
    public class U2lDriver
    {
        /* 
         *  The DLL and drivers must be included in the corresponding folders:
         *  
        * 
        *  Real mode for 64Bit system:   ./CalvoroUsbDll/64/CalvoroUsbDll.dll
        *  Real mode for 86Bit system:   ./CalvoroUsbDll/86/CalvoroUsbDll.dll
        *  Dummy mode for 64Bit system:  ./DummyCalvoroUsbDll/64/CalvoroUsbDll.dll
        *  Dummy mode for:               ./DummyCalvoroUsbDll/86/CalvoroUsbDll.dll
        * 
        */
        private const string DLLFILE = "CalvoroUsbDll.dll";
        /// <summary>
        /// Folder names resolved under the current directory: Initialize takes REAL_MODE_PATH when
        /// SimulationMode is false and SIMULATION_MODE_PATH when it is true, then appends 64 or 86.
        /// </summary>
        private const string REAL_MODE_PATH = "CalvoroUsbDll";
        private const string SIMULATION_MODE_PATH = "DummyCalvoroUsbDll";

        /// <summary>
        /// Windows LoadLibrary returns a module handle, or IntPtr.Zero on failure. Once a module
        /// named CalvoroUsbDll.dll is loaded this way, later binding of the DllImport(DLLFILE)
        /// methods reuses that same module instead of searching for another copy.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// CharSet.Auto makes the runtime call the Unicode SetDllDirectoryW with a UTF-16 path.
        /// SetLastError lets a failure code be read afterwards through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SetDllDirectory(string path);

        /// <summary>
        /// Like most imports here this has no CallingConvention, so it uses the platform default
        /// (StdCall on 32-bit Windows). A byte[] argument is pinned and passed as a pointer to its
        /// first element, so native writes land in the caller's array. Its length is not passed, so
        /// the native side sees only as much room as the caller allocated.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short lin_ConnectAnyLinConfig(byte[] hardware, byte count);

        [DllImport(DLLFILE)]
        public static extern byte u2l_FindAllCalvoroDevices(byte[] DevArr, ushort MaxLen);

        [DllImport(DLLFILE)]
        public static extern byte u2l_FindAllDeskControlDevices(byte[] DevArr, ushort MaxLen);

        [DllImport(DLLFILE)]
        public static extern byte u2l_OpenSpecificDevice(byte[] DeviceName);

        [DllImport(DLLFILE)]
        public static extern byte u2l_OpenFirstDevice();

        [DllImport(DLLFILE)]
        public static extern byte u2l_OpenFirstDeskControlDevice();

        [DllImport(DLLFILE)]
        public static extern byte u2l_SetUsageOfControlLink(byte ControlLinkUsage);

        [DllImport(DLLFILE)]
        public static extern byte u2l_CloseDevice();

        [DllImport(DLLFILE)]
        public static extern byte u2l_GetData(byte[] rBuffer);

        [DllImport(DLLFILE)]
        public static extern byte u2l_SetData(byte[] Buffer, byte ValidDataLength);

        [DllImport(DLLFILE)]
        public static extern byte u2l_SetFeature(byte[] Buffer);

        /* Use this function to identify the USB2LIN device.
           It return device name and hardware version 
           Returns device name and Hwareware version 				*/
        [DllImport(DLLFILE)]
        public static extern void u2l_IdentifyUsb2Lin(byte[] DeviceName);

        /// <summary>
        /// This is the only import declared Cdecl while the rest use the default. On 32-bit Windows
        /// each declared convention has to match the export, or the stack is left unbalanced after
        /// the call.
        /// </summary>
        [DllImport(DLLFILE, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint u2l_GetUsb2LinVersion(byte[] DeviceName);

        [DllImport(DLLFILE)]
        public static extern byte u2l_GetFeature(byte[] Buffer);

        /// <summary>
        /// A bool return marshals as a 4-byte Win32 BOOL, so any nonzero value reads as true; the
        /// test_ exports below follow the same rule.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern bool u2l_GetUsb2LinSerial(byte[] buf, byte num);

        [DllImport(DLLFILE)]
        public static extern short lin_GotoBootMode();

        [DllImport(DLLFILE)]
        public static extern short lin_GetBootReason();

        [DllImport(DLLFILE)]
        public static extern short lin_GotoRunMode();

        /// <summary>
        /// Callback type taken by the download, verify and hex-write imports. The delegate instance
        /// passed in must stay referenced on the managed side for as long as native code may call
        /// it, because the garbage collector does not track the function pointer handed out.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate byte PROGRAM_CALLBACK_FUNCTION(byte Percent);

        /// <summary>
        /// ProcessorID and ProgCallFunc are optional. When omitted they pass 0 and a null function
        /// pointer.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short lin_DownloadAndVerify(byte EnableWrite, byte EnableVerify, byte[] FileName, short ProcessorID = 0, PROGRAM_CALLBACK_FUNCTION ProgCallFunc = null);

        // Memory Commands

        // Erases memory ranges of Pic16f1937
        // AddrL - Specifies the range start address
        // AddrH - Specifies the range end address
        // ProcessorOffset Is the index of the microcontroller within the device. The area between AddrL and Addr H is erased for this microcontroller.
        [DllImport(DLLFILE)]
        public static extern short lin_EraseRangeDevMem(long AddrL, long AddrH, byte ProcessorOffset);

        // Fills the program memory of a microcontroller within the device 
        // AddrL - Specifies the start address for writing the program memory
        // AddrH - Specifies the end address (number of words are determined by AddrH-AddrL+1)
        // ProcessorOffset - One of the manycontrollers in the device, which should have the program memory filled.
        // PacketData - Is a byte array with the data.
        [DllImport(DLLFILE)]
        public static extern short lin_FillProgramMemory(long AddrL, long AddrH, byte ProcessorOffset, byte[] PacketData);

        /// <summary>
        /// With the defaults, Name is null and MaxLen is 0, so the library receives a null pointer
        /// and a zero length.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short lin_ReadDeviceID(byte[] Name = null, byte MaxLen = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_ReadDeviceIDandRev(byte[] Revision);

        /// <summary>
        /// The ref parameters pass the addresses of the caller's variables, so the library writes
        /// SoftwareNo and ver directly into them.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short lin_GetSoftwareVersion(ref long SoftwareNo, ref ushort ver);

        [DllImport(DLLFILE)]
        public static extern short lin_GetBootLoadVersion();

        [DllImport(DLLFILE)]
        public static extern short lin_GetProductionInfo(byte[] SerNoString, byte[] DateString);

        [DllImport(DLLFILE)]
        public static extern short lin_UpdateProductionInfo();

        [DllImport(DLLFILE)]
        public static extern short lin_WriteHexFile(byte[] HexFileName, byte DumpProgMem, byte DumpEEMem, byte DumpUserMem, byte DumpConfMem, PROGRAM_CALLBACK_FUNCTION ProgCallFunc);

        [DllImport(DLLFILE)]
        public static extern short lin_ReadPIC(ushort Dev_Id, byte Cmd, byte Length, long Addr, byte[] PacketData);

        // Support Commands
        [DllImport(DLLFILE)]
        public static extern void lin_GetErrorMessage(short ErrorCode, byte[] Text, byte MaxBufLen);

        // Configuration Commands
        [DllImport(DLLFILE)]
        public static extern short lin_OpenConfig(byte[] HardwareType, byte[] HexFileName = null, short MaxLen = 0);

        [DllImport(DLLFILE)]
        public static extern void lin_CloseConfig();

        [DllImport(DLLFILE)]
        public static extern short lin_ReadConfig();

        /// <summary>
        /// Under the default CharSet, char marshals as a single ANSI byte, so fragment reaches the
        /// library like a C char; the other RunMode imports follow the same rule.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short lin_ReadConfigRunMode(byte lin_addr, char fragment);

        [DllImport(DLLFILE)]
        public static extern short lin_ProgramConfig(byte OnlyModified = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_ProgramConfigRunMode(byte lin_addr, char fragment, byte OnlyModified = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_VerifyConfig(byte OnlyModified = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_VerifyConfigRunMode(byte lin_addr, char fragment, byte OnlyModified = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_LoadConfig(byte[] FileName, byte[] HexFileName = null, short MaxLen = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_OpenAndLoadConfig(byte[] FileName, byte[] HexFileName = null, short MaxLen = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_SaveConfig(byte[] FileName, byte[] HexFileName = null, byte OnlyModified = 0);

        [DllImport(DLLFILE)]
        public static extern short lin_SetConfig(byte[] Name, ushort Value);

        [DllImport(DLLFILE)]
        public static extern short lin_GetConfig(byte[] Name, ushort[] Value);

        [DllImport(DLLFILE)]
        public static extern short lin_GetConfigDefault(byte[] Name, ushort[] Value);

        [DllImport(DLLFILE)]
        public static extern short lin_GetConfigName(byte[] Name, byte MaxLen, byte ConfigNo);

        [DllImport(DLLFILE)]
        public static extern short lin_GetConfigNameExt(byte[] Name, byte MaxLen, ushort ConfigNo);

        [DllImport(DLLFILE)]
        public static extern short lin_GetConfigModified(byte[] Name);

        [DllImport(DLLFILE)]
        public static extern short lin_SetConfigModified(byte[] Name, byte Modf);

        [DllImport(DLLFILE)]
        public static extern short lin_PeekConfig(byte[] HardwareType, byte[] ConfigName, ushort[] Value);

        [DllImport(DLLFILE)]
        public static extern long lin_GetConfigAddress();

        [DllImport(DLLFILE)]
        public static extern long lin_SetConfigResetToDefaults(byte DoSet);

        // Command Commands
        [DllImport(DLLFILE)]
        public static extern short lin_SetTDImpulseCommand(byte LinCommand);

        [DllImport(DLLFILE)]
        public static extern short lin_SetTDCommand(byte LinCommand);

        [DllImport(DLLFILE)]
        public static extern short lin_SetDLImpulseCommand(byte Reference, ushort Target);

        [DllImport(DLLFILE)]
        public static extern short lin_SetDLCommand(byte Reference, ushort Target);

        [DllImport(DLLFILE)]
        public static extern short lin_SetHandsetImpulseCommand(ushort Code37, ushort Code38);

        [DllImport(DLLFILE)]
        public static extern short lin_SetHandsetCommand(ushort Code37, ushort Code38);

        // Events Commands
        [DllImport(DLLFILE)]
        public static extern short lin_GetLinBusData(byte[] Buffer);

        [DllImport(DLLFILE)]
        public static extern short lin_GetExtLinBusData(byte[] Buffer);

        [DllImport(DLLFILE)]
        public static extern short lin_GetTCount();

        /// <summary>
        /// The char[] arguments are converted to ANSI bytes and copied in rather than pinned.
        /// Native writes to Filename or Application are therefore not copied back, and the same
        /// holds for lin_LogBoardData.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern long lin_WriteBoardData(char[] Filename, long IDSeries, byte boardconfig, short Toffset, float Tsurface, byte Revision, char[] Application);

        [DllImport(DLLFILE)]
        public static extern long lin_LogBoardData(char[] Filename, long IDSeries, byte boardconfig, short Toffset, float Tsurface, byte Revision, char[] Application);

        // RF pattern
        [DllImport(DLLFILE)]
        public static extern short lin_SetRFPattern(byte Active, byte Amplitude1, long Time1, byte Amplitude2, long Time2);

        /// <summary>
        /// AltHardwareType may be omitted, in which case a null pointer is passed.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short lin_ConnectLinConfig(byte[] HardwareType, byte[] AltHardwareType = null);

        [DllImport(DLLFILE)]
        public static extern void lin_CloseLinConfig();

        [DllImport(DLLFILE)]
        public static extern void lin_UseSync(byte sf);

        [DllImport(DLLFILE)]
        public static extern short lin_GetSoftware(byte[] Major, byte[] Minor, byte[] Revision);

        [DllImport(DLLFILE)]
        public static extern short lin_GetLinConfig(ushort Address, uint[] Data);

        [DllImport(DLLFILE)]
        public static extern short lin_SetLinConfig(ushort Address, uint Data);

        [DllImport(DLLFILE)]
        public static extern short lin_ActivateConfig();

        [DllImport(DLLFILE)]
        public static extern short lin_GetProductionDate(byte[] DateString);

        // AVR Functions
        [DllImport(DLLFILE)]
        public static extern short st_Autobaud();

        [DllImport(DLLFILE)]
        public static extern short st_GetVersionAndAllowedCommands(ushort[] Allowed);

        [DllImport(DLLFILE)]
        public static extern short st_GetVersion();

        [DllImport(DLLFILE)]
        public static extern int st_GetID(byte[] name, byte length);

        [DllImport(DLLFILE)]
        public static extern short st_ReadMemory(long addr, byte[] Data, byte NoData);

        [DllImport(DLLFILE)]
        public static extern short st_VerifyMemory(long addr, byte[] Data, byte NoData);

        [DllImport(DLLFILE)]
        public static extern short st_WriteMemory(long addr, byte[] Data, byte NoData);

        [DllImport(DLLFILE)]
        public static extern short st_Go(long addr);

        [DllImport(DLLFILE)]
        public static extern short st_ErasePages(byte NoPages, byte[] PageArr);

        [DllImport(DLLFILE)]
        public static extern short st_WriteProtect(byte NoPages, byte[] PageArr);

        [DllImport(DLLFILE)]
        public static extern short st_WriteUnprotect();

        /// <summary>
        /// Second binding of the st_WriteProtect export, here with one byte argument. The C#
        /// argument list decides which signature is pushed to the native function.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short st_WriteProtect(byte Protect);

        /// <summary>
        /// Here the file name is a string, marshaled as a null-terminated ANSI copy, while
        /// lin_DownloadAndVerify and nbl_Download take the name as a byte[].
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern short st_DownloadAndVerify(byte EnableWrite, byte EnableVerify, string fileName, short ProcessorID, PROGRAM_CALLBACK_FUNCTION ProgCallFunc);

        [DllImport(DLLFILE)]
        public static extern short st_RunMode();

        //National Bootloader Commands		
        [DllImport(DLLFILE)]
        public static extern short nbl_GetCapabilities();

        [DllImport(DLLFILE)]
        public static extern short nbl_ReadVersionInfo(byte[] verl, byte[] verh);

        [DllImport(DLLFILE)]
        public static extern short nbl_ReadHardwareInfo(byte[] hw, byte[] va);

        [DllImport(DLLFILE)]
        public static extern long nbl_ReadPID(byte[] name, byte MaxLen);

        [DllImport(DLLFILE)]
        public static extern short nbl_ReadProgramMem(ushort pid, long addr, byte NoData, byte[] Data);

        [DllImport(DLLFILE)]
        public static extern short nbl_WriteProgramMem(ushort pid, long addr, byte NoData, byte[] Data);

        [DllImport(DLLFILE)]
        public static extern short nbl_EraseProgramMem(ushort pid, long From, long To);

        [DllImport(DLLFILE)]
        public static extern long nbl_GetCRCMem(ushort pid, long From, long To);

        [DllImport(DLLFILE)]
        public static extern long nbl_GetLastAddr();

        [DllImport(DLLFILE)]
        public static extern short nbl_ChangeSpeed(byte speed);

        [DllImport(DLLFILE)]
        public static extern short nbl_ExecuteApp();

        [DllImport(DLLFILE)]
        public static extern short nbl_Download(byte[] FileName, short ProcessorID = 0, PROGRAM_CALLBACK_FUNCTION ProgCallFunc = null, byte UseHighSpeed = 0);

        [DllImport(DLLFILE)]
        public static extern short nbl_Verify(byte VerifyMode, byte[] FileName, short ProcessorID, PROGRAM_CALLBACK_FUNCTION ProgCallFunc);

        /// <summary>
        /// Second binding of the lin_GetErrorMessage export. C# overload resolution picks it when
        /// the second argument is a string, which is marshaled as an ANSI copy.
        /// </summary>
        [DllImport(DLLFILE)]
        public static extern void lin_GetErrorMessage(short errorCode, string message, byte MaxBufLen);

        [DllImport(DLLFILE)]
        public static extern void test_resetIdentify();

        [DllImport(DLLFILE)]
        public static extern bool test_identifyReceived();

        [DllImport(DLLFILE)]
        public static extern bool test_isRunning();

        [DllImport(DLLFILE)]
        public static extern void test_triggerTimeout();

        [DllImport(DLLFILE)]
        public static extern void test_setPosition(int ticks);

        /// <summary>
        /// Add the path to load in dll depend on real mode or simulation mode.
        /// This path is used before managed dll.
        /// </summary>
        public static void Initialize()
        {
            string dllFileFolder;

            //Check if the program run in simulation or real mode
            //then load the dll which be in a different folder.
            if (Settings.Default.SimulationMode)
            {
                // Paths start from Directory.GetCurrentDirectory(), the process working directory,
                // which need not be the folder holding the executable.
                dllFileFolder = Path.Combine(Directory.GetCurrentDirectory(), SIMULATION_MODE_PATH);
            }
            else
            {
                dllFileFolder = Path.Combine(Directory.GetCurrentDirectory(), REAL_MODE_PATH);
            }
            // The library sits in a subfolder for the process bitness, 64 or 86.
            dllFileFolder = Path.Combine(dllFileFolder, Environment.Is64BitProcess ? "64" : "86");
            // Example: a 64-bit process in simulation mode with working directory C:\App loads
            // C:\App\DummyCalvoroUsbDll\64\CalvoroUsbDll.dll, while a 32-bit process in real mode
            // uses C:\App\CalvoroUsbDll\86\CalvoroUsbDll.dll.
            LoadLibrary(Path.Combine(dllFileFolder, DLLFILE));
            // Adds the same folder to the process DLL search path so that libraries loaded by name
            // can be found there. Each call replaces any directory set by an earlier
            // SetDllDirectory call.
            SetDllDirectory(dllFileFolder);
        }
    }
}
