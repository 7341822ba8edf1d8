/*
 * Declares the managed side of the native interface in CSPInterface.dll: a struct holding only
 * static P/Invoke entry points, the sequential-layout structs those entry points exchange, and the
 * enums carried inside them. CSPIoControl is the generic path: a code from E_CSPCTL_FUNCTION picks
 * the operation, input and output buffers travel as raw pointers with their byte sizes, and a
 * count comes back through a ref argument. Each Get...Message import fills one message struct
 * passed by reference, and CSPOpen reports its outcome as an E_CSPCTL_ERR. The structs are copied
 * field by field to and from native memory, so their field order, field types and string sizes
 * form the binary contract with the DLL.
 */
using System;
using System.Runtime.InteropServices;

namespace CSPInterfaceDotNet
{
    /// <summary>
    /// Serves only as a holder for static extern methods and needs no instance. Every import names
    /// the same DLL with Unicode strings and the Winapi convention, which resolves to the platform
    /// default (stdcall on 32-bit Windows).
    /// </summary>
    public struct CSPDll
    {
        /// <summary>
        /// The buffers are IntPtr, so the marshaler copies nothing for them. The caller must supply
        /// unmanaged memory, for example Marshal.AllocHGlobal plus Marshal.StructureToPtr for a
        /// struct such as CSPCTL_PARAM_MEASURE. That memory must stay valid for the call and be
        /// freed afterwards. nInBufSize and nOutBufSize give those sizes in bytes. lpBytesReturned
        /// is passed by reference so the native side can write a count back into the caller's
        /// variable.
        /// </summary>
        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern E_CSPCTL_ERR CSPIoControl(IntPtr in_hCSPDevice, E_CSPCTL_FUNCTION CSPIoControlCode, IntPtr lpInBuf, uint nInBufSize, IntPtr lpOutBuf, uint nOutBufSize, ref uint lpBytesReturned);

        /// <summary>
        /// Each Get...Message import takes its struct by ref, so a caller-owned instance is filled
        /// in place. The uint result is passed through unchanged and is not mapped to E_CSPCTL_ERR.
        /// CSP_SCAN_OBJ has only blittable fields, so it can be pinned rather than copied.
        /// </summary>
        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPScanMessage(ref CSP_SCAN_OBJ pCSPScanObj);

        /// <summary>
        /// CSP_EVENT_OBJ nests CSP_MEDIUM and CSP_PROBE, which hold ByValTStr strings and BOOL
        /// fields. That makes it non-blittable, so each call copies the whole struct to native
        /// memory and back instead of pinning it.
        /// </summary>
        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPConnectMessage(ref CSP_EVENT_OBJ pCSPEventObj);

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPSupRepMessage(ref CSP_SUPREP_OBJ pCSPSupRepObj);

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPMeasureMessage(ref CSP_MEASURE_OBJ pCSPMeasureObj);

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPAlarmMessage(ref CSP_ALARM_OBJ pCSPAlarmObj);

        /// <summary>
        /// Shares CSP_ALARM_OBJ with GetCSPAlarmMessage, so code reading either message works with
        /// the same fields, AlarmType included.
        /// </summary>
        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPAlertMessage(ref CSP_ALARM_OBJ pCSPAlarmObj);

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern uint GetCSPStatusMessage(ref CSP_STATUS_OBJ pCSPStatusObj);

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern void CSPLogStart();

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern void CSPLogPause();

        /// <summary>
        /// With CharSet.Unicode, LPTStr becomes a null-terminated UTF-16 string, so the file name
        /// reaches the DLL as wide characters. in_MaxLevel is an E_CSP_LOG_LEVEL, whose levels rise
        /// from CSP_LOG_DEBUG 0 to CSP_LOG_FAILURE 4.
        /// </summary>
        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern void CSPLogConfigure([MarshalAs(UnmanagedType.LPTStr)]string in_FileName, E_CSP_LOG_LEVEL in_MaxLevel);

        /// <summary>
        /// Success is CSPCTL_ERR_NONE (0); any other value is one of the failure codes in
        /// E_CSPCTL_ERR.
        /// </summary>
        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern E_CSPCTL_ERR CSPOpen();

        [DllImport("CSPInterface.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        public static extern void CSPClose();
    }

    /// <summary>
    /// MILLI is 0, and each step toward NANO (2) is a further factor of 1000 smaller; for example,
    /// 5 at MICRO equals 0.005 at MILLI. UNKNOWN follows at 3.
    /// </summary>
    public enum CSPTYPE_MEASURE_UNIT
    {
        CSPTYPE_UNIT_UNKNOWN = 0x0003,
        CSPTYPE_UNIT_NANO = 0x0002,
        CSPTYPE_UNIT_MICRO = 0x0001,
        CSPTYPE_UNIT_MILLI = 0x0000
    }

    /// <summary>
    /// Eight 16-bit fields, 16 bytes in total, in the same order as the Win32 SYSTEMTIME. Every
    /// CSP_*_OBJ below embeds it by value, so its size fixes the offset of each field that follows
    /// it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SYSTEMTIME
    {

        /// WORD
        public ushort wYear;

        /// WORD
        public ushort wMonth;

        /// WORD
        public ushort wDayOfWeek;

        /// WORD
        public ushort wDay;

        /// WORD
        public ushort wHour;

        /// WORD
        public ushort wMinute;

        /// WORD
        public ushort wSecond;

        /// WORD
        public ushort wMilliseconds;
    }

    /// <summary>
    /// Two 32-bit floats, 8 bytes, used wherever the structs below hold one value per channel, such
    /// as thresholds and measurements.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_TWO_CHANNEL
    {

        /// float
        public float Value0;

        /// float
        public float Value1;
    }

    /// <summary>
    /// 12 bytes in total: a 4-byte enum, the uint period, then another 4-byte enum. CSP_PROBE
    /// embeds it as MeasureSetting.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSPCTL_PARAM_MEASURE
    {

        /// CSPTYPE_MEASURE_UNIT_CODE
        public E_CSPTYPE_CODE_UNIT Unit;

        /// unsigned int (ms between two measures)
        public uint NotifyPeriod;

        /// SCHEDULER_TYPE
        public E_SCHEDULER_TYPE Scheduler;
    }

    /// <summary>
    /// 12 bytes in total: the uint period followed by one saturation threshold per channel.
    /// CSP_PROBE embeds it as StatusSetting.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSPCTL_PARAM_STATUS
    {

        /// unsigned int
        public uint NotifyPeriod;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL SatThreshold;
    }

    /// <summary>
    /// 24 bytes in total: the method enum, an alert pair and an alarm pair of per-channel
    /// thresholds, then a single Hysteresis float for both channels. CSP_PROBE embeds it as
    /// AlarmSetting.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSPCTL_PARAM_ALARM
    {

        /// ALARM_METHOD
        public E_ALARM_METHOD Method;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL AlertThreshold;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL AlarmThreshold;

        /// float
        public float Hysteresis;
    }

    /// <summary>
    /// Example: CSPTYPE_UNIT_GAMMA_SI_Sv is 0x0C, so that unit is supported when (UnitMask &amp;
    /// (1u &lt;&lt; 12)) != 0. The highest unit code below CSPTYPE_UNIT_CARD is 0x15 (21), so every
    /// code fits in the 32-bit mask.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSPCTL_SUPPORTED_UNITS
    {

        /// unsigned int (bit n set: unit code n is supported)
        public uint UnitMask;
    }

    /// <summary>
    /// Filled by GetCSPMeasureMessage. After the time stamp it holds seven CSP_TWO_CHANNEL pairs,
    /// then a 4-byte BOOL, the unit code, IntegratedTime, and one E_RAD_TYPE per channel. Unit is
    /// an E_CSPTYPE_CODE_UNIT, not a CSPTYPE_MEASURE_UNIT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_MEASURE_OBJ
    {
        /// <summary>
        /// An IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so every later offset
        /// depends on process bitness, and the loaded DLL must match it.
        /// </summary>
        public IntPtr hCSPDevice;

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME UTCTime;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL InstantaneousValue;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL IntegratedValue;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL SmoothedValue;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL SmoothedValue_galva;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL IntegratedValueCount;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL MaxValue;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL ConversionCoef;

        /// bool
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsLastMeasure;

        /// CSPTYPE_MEASURE_UNIT_CODE
        public E_CSPTYPE_CODE_UNIT Unit;

        /// unsigned int
        public uint IntegratedTime;

        /// CSPTYPE_RAD_TYPE
        public E_RAD_TYPE RadType0;

        /// CSPTYPE_RAD_TYPE
        public E_RAD_TYPE RadType1;
    }

    /// <summary>
    /// NameSerial and IP_Address are inline UTF-16 buffers of 12 and 15 characters (24 and 30
    /// bytes), not pointers. Reading stops at the first null. When copied to native, a longer
    /// NameSerial is cut to 11 characters so the terminator fits. IsUndefined is a 4-byte BOOL, not
    /// a 1-byte managed bool.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_MEDIUM
    {

        /// CSP_MEDIUM_TYPE
        public E_CSP_MEDIUM_TYPE MediumType;

        /// TCHAR[12]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        public string NameSerial;

        /// bool
        [MarshalAs(UnmanagedType.Bool)]
        public bool IsUndefined;

        /// CSP_CONNECT_STATE
        public E_CSP_CONNECTION_STATE ConnectionState;

        /// TCHAR[15]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
        public string IP_Address;
    }

    /// <summary>
    /// CSP_EVENT_OBJ embeds this struct by value, so any change here moves offsets there as well.
    /// padding and padding2 are 4-byte BOOL fields. Removing padding would shift AlarmSetting and
    /// every later field by 4 bytes. Removing padding2 would shrink this struct and CSP_EVENT_OBJ
    /// by 4 bytes. ProbeName is an inline buffer of 24 UTF-16 characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_PROBE
    {

        /// float
        public float DetectorSize;

        /// unsigned short
        public ushort SerialNumber;

        /// CSPTYPE_RAD_TYPE
        public E_RAD_TYPE RadiationType0;

        /// CSPTYPE_RAD_TYPE
        public E_RAD_TYPE RadiationType1;

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME FirmwareDate;

        /// CSPTYPE_NAME_CODE
        public E_CSPTYPE_CODE_NAME CodeName;

        /// bool
        [MarshalAs(UnmanagedType.Bool)]
        public bool padding;

        /// CSPCTL_PARAM_ALARM
        public CSPCTL_PARAM_ALARM AlarmSetting;

        /// CSPCTL_PARAM_MEASURE
        public CSPCTL_PARAM_MEASURE MeasureSetting;

        /// CSPCTL_PARAM_STATUS
        public CSPCTL_PARAM_STATUS StatusSetting;

        /// CSPCTL_SUPPORTED_UNITS
        public CSPCTL_SUPPORTED_UNITS SupportedUnits;

        /// TCHAR[24]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string ProbeName;

        /// bool
        [MarshalAs(UnmanagedType.Bool)]
        public bool padding2;
    }

    /// <summary>
    /// Field order must match the native structure byte for byte under sequential layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_STATUS_OBJ
    {

        /// <summary>
        /// Same leading handle as CSP_MEASURE_OBJ, so its 4- or 8-byte size shifts UTCTime and all
        /// later fields in the same way.
        /// </summary>
        public IntPtr hCSPDevice;

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME UTCTime;

        /// CSPTYPE_STATUS_CODE
        public E_CSPTYPE_CODE_STATUS Status;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL SmoothedValue;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL SatThreshold;

        /// CSPTYPE_MEASURE_UNIT_CODE
        public E_CSPTYPE_CODE_UNIT Unit;

        /// CSP_EVENT_TYPE
        public E_CSP_EVENT_TYPE Event;

        /// bool
        [MarshalAs(UnmanagedType.Bool)]
        public bool SaturationState0;

        /// bool
        [MarshalAs(UnmanagedType.Bool)]
        public bool SaturationState1;
    }

    /// <summary>
    /// Unlike the other message structs it has no device handle, only the time stamp and a start or
    /// end event. That makes it blittable and 20 bytes long.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_SCAN_OBJ
    {

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME UTCTime;

        /// CSP_SCAN_EVENT_TYPE
        public E_CSP_SCAN_EVENT_TYPE Event;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_EVENT_OBJ
    {

        /// HANDLE
        public IntPtr hCSPDevice;

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME UTCTime;

        /// CSP_EVENT_TYPE
        public E_CSP_EVENT_TYPE Event;

        /// CSP_PROBE_STATUS
        public E_CSP_PROBE_STATUS ProbeStatus;

        /// CSP_MEDIUM
        public CSP_MEDIUM Medium;

        /// CSP_PROBE
        public CSP_PROBE Probe;
    }

    /// <summary>
    /// Filled by GetCSPSupRepMessage. DeviceType holds one of the E_CSPTYPE_RF_DEVICE_TYPE values,
    /// REP 0 or SUP 1, and Medium has the same layout as in CSP_EVENT_OBJ.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_SUPREP_OBJ
    {

        /// HANDLE
        public IntPtr hCSPDevice;

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME UTCTime;

        /// CSP_EVENT_TYPE
        public E_CSP_EVENT_TYPE Event;

        /// CSPTYPE_RF_DEVICE_TYPE
        public E_CSPTYPE_RF_DEVICE_TYPE DeviceType;

        /// CSP_MEDIUM
        public CSP_MEDIUM Medium;
    }

    /// <summary>
    /// Filled by both GetCSPAlarmMessage and GetCSPAlertMessage. Value and Threshold each hold one
    /// figure per channel, and Unit is the E_CSPTYPE_CODE_UNIT code that comes with them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CSP_ALARM_OBJ
    {

        /// HANDLE
        public IntPtr hCSPDevice;

        /// CSPTYPE_UTC_DATE
        public SYSTEMTIME UTCTime;

        /// CSP_EVENT_TYPE
        public E_CSP_EVENT_TYPE Event;

        /// ALARM_TYPE
        public E_ALARM_TYPE AlarmType;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL Value;

        /// CSPTYPE_TWO_CHANNEL
        public CSP_TWO_CHANNEL Threshold;

        /// CSPTYPE_MEASURE_UNIT_CODE
        public E_CSPTYPE_CODE_UNIT Unit;
    }

    /// <summary>
    /// In this enum and those below, the member named ..._CARD has the largest value, one past the
    /// highest other member; here ALARM_METHOD_CARD is 3 after A, B and C at 0 to 2. The GAMMA_CARD
    /// and CONTA_CARD aliases in E_CSPTYPE_CODE_UNIT are the exceptions.
    /// </summary>
    public enum E_ALARM_METHOD
    {
        ALARM_METHOD_CARD = 3,
        ALARM_METHOD_C = 2,
        ALARM_METHOD_B = 1,
        ALARM_METHOD_A = 0
    }

    public enum E_ALARM_TYPE
    {
        ALARM_TYPE_CARD = 3,
        HIGH_ALARM_TYPE = 2,
        ALERT_ALARM_TYPE = 1,
        NONE_ALARM_TYPE = 0
    }

    public enum E_COUNT_CHANNEL
    {
        CHANNEL_CARD = 2,
        CHANNEL_2 = 1,
        CHANNEL_1 = 0
    }

    /// <summary>
    /// 0 means success. Codes 1 to 28 all have the ARG prefix and 29 to 33 the ALREADY prefix. A
    /// range test such as err &gt;= CSPCTL_ERR_ARG &amp;&amp; err &lt;=
    /// CSPCTL_ERR_ARG_INVALID_CSPMEDIUM_TYPE therefore picks out the argument errors.
    /// </summary>
    public enum E_CSPCTL_ERR
    {
        CSPCTL_ERR_CARD = 52,
        CSPCTL_ERR_NO_PLUGIN = 51,
        CSPCTL_ERR_INIT = 50,
        CSPCTL_ERR_MEDIA_FCT_CODE = 49,
        CSPCTL_ERR_EXEC = 48,
        CSPCTL_ERR_SET_UNIT_SYSTEM = 47,
        CSPCTL_ERR_SET_PROBE_NAME = 46,
        CSPCTL_ERR_STOP_SEARCH = 45,
        CSPCTL_ERR_START_SEARCH = 44,
        CSPCTL_ERR_STOP_SCHEDULER = 43,
        CSPCTL_ERR_ADD_SCHEDULER = 42,
        CSPCTL_ERR_STOP_RF = 41,
        CSPCTL_ERR_START_RF = 40,
        CSPCTL_ERR_STOP_NETWORK = 39,
        CSPCTL_ERR_START_NETWORK = 38,
        CSPCTL_ERR_INIT_COMM = 37,
        CSPCTL_ERR_DEVICE_REMAINING = 36,
        CSPCTL_ERR_NO_COMM_CHANNEL = 35,
        CSPCTL_ERR_NO_PROBE = 34,
        CSPCTL_ERR_ALREADY_EXISTING = 33,
        CSPCTL_ERR_ALREADY_NOT_SEARCHING = 32,
        CSPCTL_ERR_ALREADY_SEARCHING = 31,
        CSPCTL_ERR_ALREADY_STOPPED = 30,
        CSPCTL_ERR_ALREADY_RUNNING = 29,
        CSPCTL_ERR_ARG_INVALID_CSPMEDIUM_TYPE = 28,
        CSPCTL_ERR_ARG_INVALID_SCAN_TIMEOUT = 27,
        CSPCTL_ERR_ARG_INVALID_NETWORK_NUMBER = 26,
        CSPCTL_ERR_ARG_INVALID_SERIAL_NUMBER = 25,
        CSPCTL_ERR_ARG_INVALID_COM = 24,
        CSPCTL_ERR_ARG_INVALID_IP = 23,
        CSPCTL_ERR_ARG_MEASUREDELAYNETWORK_TOO_BIG = 22,
        CSPCTL_ERR_ARG_MEASUREDELAYNETWORK_TOO_SMALL = 21,
        CSPCTL_ERR_ARG_MEASUREDELAYNETWORK_INVALID = 20,
        CSPCTL_ERR_ARG_NETWORKDURATION_TOO_BIG = 19,
        CSPCTL_ERR_ARG_NETWORKDURATION_TOO_SMALL = 18,
        CSPCTL_ERR_ARG_NETWORKDURATION_INVALID = 17,
        CSPCTL_ERR_ARG_NOTIFY_TOO_BIG = 16,
        CSPCTL_ERR_ARG_NOTIFY_TOO_SMALL = 15,
        CSPCTL_ERR_ARG_NOTIFY_INVALID = 14,
        CSPCTL_ERR_ARG_HYSTERESIS = 13,
        CSPCTL_ERR_ARG_ALARM_INDEX = 12,
        CSPCTL_ERR_ARG_ALARM_THRESHOLD = 11,
        CSPCTL_ERR_ARG_ALERT_THRESHOLD = 10,
        CSPCTL_ERR_ARG_UNIT = 9,
        CSPCTL_ERR_ARG_FCT_RETURN_SIZE = 8,
        CSPCTL_ERR_ARG_BUF_OUT_SIZE = 7,
        CSPCTL_ERR_ARG_BUF_OUT = 6,
        CSPCTL_ERR_ARG_BUF_IN_SIZE = 5,
        CSPCTL_ERR_ARG_BUF_IN = 4,
        CSPCTL_ERR_ARG_FCT_CODE = 3,
        CSPCTL_ERR_ARG_HANDLE = 2,
        CSPCTL_ERR_ARG = 1,
        CSPCTL_ERR_NONE = 0
    }

    /// <summary>
    /// The top hex digit groups the codes: 0x1 for READ, 0x2 for WRITE and 0x3 for ACTION. Each
    /// group counts up from its BASE; for example, CSPCTL_FCT_WRITE_MEASURE_PARAM is 0x20000000 +
    /// 2. CSPCTL_FCT_BASE has the same value as CSPCTL_FCT_READ_BASE, so 0x10000000 may print under
    /// either name.
    /// </summary>
    public enum E_CSPCTL_FUNCTION
    {
        CSPCTL_FCT_CARD = 0x3000000A,
        CSPCTL_FCT_ACTION_REMOVE_SEARCH_CSPDEVICE_PARAM = 0x30000009,
        CSPCTL_FCT_ACTION_SET_UNIT_SYSTEM = 0x30000008,
        CSPCTL_FCT_ACTION_SET_DETECTION_TYPE = 0x30000007,
        CSPCTL_FCT_ACTION_DISCONNECT_CSPCOM = 0x30000006,
        CSPCTL_FCT_ACTION_CONNECT_CSPCOM = 0x30000005,
        CSPCTL_FCT_ACTION_DISCONNECT_PROBE = 0x30000004,
        CSPCTL_FCT_ACTION_CONNECT_PROBE = 0x30000003,
        CSPCTL_FCT_ACTION_STOP_SEARCH_CSPDEVICE = 0x30000002,
        CSPCTL_FCT_ACTION_START_SEARCH_CSPDEVICE = 0x30000001,
        CSPCTL_FCT_ACTION_BASE = 0x30000000,
        CSPCTL_FCT_WRITE_STOP_NETWORK_BROADCAST = 0x20000009,
        CSPCTL_FCT_WRITE_START_NETWORK_BROADCAST = 0x20000008,
        CSPCTL_FCT_WRITE_STOP_NETWORK = 0x20000007,
        CSPCTL_FCT_WRITE_START_NETWORK = 0x20000006,
        CSPCTL_FCT_WRITE_BOTH_ALARM_PARAM = 0x20000005,
        CSPCTL_FCT_WRITE_SET_UNIT_PARAM = 0x20000004,
        CSPCTL_FCT_WRITE_STATUS_PARAM = 0x20000003,
        CSPCTL_FCT_WRITE_MEASURE_PARAM = 0x20000002,
        CSPCTL_FCT_WRITE_SEARCH_CSPDEVICE_PARAM = 0x20000001,
        CSPCTL_FCT_WRITE_BASE = 0x20000000,
        CSPCTL_FCT_READ_LAST_ALERT = 0x1000000A,
        CSPCTL_FCT_READ_LAST_ALARM = 0x10000009,
        CSPCTL_FCT_READ_CURRENT_STATUS = 0x10000008,
        CSPCTL_FCT_READ_LAST_MEASURE = 0x10000007,
        CSPCTL_FCT_READ_CURRENT_MEASURE = 0x10000006,
        CSPCTL_FCT_READ_CSPDEVICE_LIST = 0x10000005,
        CSPCTL_FCT_READ_BOTH_ALARM_PARAM = 0x10000004,
        CSPCTL_FCT_READ_STATUS_PARAM = 0x10000003,
        CSPCTL_FCT_READ_MEASURE_PARAM = 0x10000002,
        CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM = 0x10000001,
        CSPCTL_FCT_READ_BASE = 0x10000000,
        CSPCTL_FCT_BASE = 0x10000000
    }

    public enum E_CSPTYPE_CLIENT_ADDRESS
    {
        CSPTYPE_CLIENT_ADDRESS_CARD = 1,
        CSPTYPE_CLIENT_ADDRESS_BROADCAST = 0
    }

    /// <summary>
    /// Every code except CARD fits in one byte, with BROADCAST at 0xFF, and CARD at 0x100 is the
    /// first value past a byte. CSP_PROBE stores it as CodeName in a 4-byte enum field.
    /// </summary>
    public enum E_CSPTYPE_CODE_NAME
    {
        CSPTYPE_NAME_CARD = 0x0100,
        CSPTYPE_NAME_BROADCAST = 0x00FF,
        CSPTYPE_NAME_SAB_MIXT = 0x00C3,
        CSPTYPE_NAME_SB_MIXT = 0x00C2,
        CSPTYPE_NAME_SA_MIXT = 0x00C1,
        CSPTYPE_NAME_SG_SPECTRO = 0x00A4,
        CSPTYPE_NAME_SPECTRO = 0x00A0,
        CSPTYPE_NAME_SX = 0x0090,
        CSPTYPE_NAME_SN = 0x0088,
        CSPTYPE_NAME_SABG = 0x0087,
        CSPTYPE_NAME_SG = 0x0084,
        CSPTYPE_NAME_SAB = 0x0083,
        CSPTYPE_NAME_SB = 0x0082,
        CSPTYPE_NAME_SA = 0x0081,
        CSPTYPE_NAME_MIXTE = 0x0040,
        CSPTYPE_NAME_RADIAGEM = 0x0001,
        CSPTYPE_NAME_PC = 0x0000
    }

    /// <summary>
    /// Apart from OK (0) and CARD (0x8001), each value is a single bit, so several can share one
    /// number and be tested with bitwise AND. For example, 0x0030 contains HIGH_VOLTAGE (0x0020)
    /// and POWER_SUPPLY (0x0010). TEST_ALPHA and SERVICE_MODE share 0x4000, so that bit reads as
    /// either name.
    /// </summary>
    public enum E_CSPTYPE_CODE_STATUS
    {
        CSPTYPE_STATUS_CARD = 0x8001,
        CSPTYPE_STATUS_UNADJUST = 0x8000,
        CSPTYPE_STATUS_TEST_ALPHA = 0x4000,
        CSPTYPE_STATUS_SERVICE_MODE = 0x4000,
        CSPTYPE_STATUS_UNUSED_3 = 0x2000,
        CSPTYPE_STATUS_DEF_BDF = 0x1000,
        CSPTYPE_STATUS_TRAME_09 = 0x0800,
        CSPTYPE_STATUS_PTB_DATA_LOG = 0x0400,
        CSPTYPE_STATUS_PTB_INTEG = 0x0200,
        CSPTYPE_STATUS_PTB_DDD = 0x0100,
        CSPTYPE_STATUS_INIT = 0x0080,
        CSPTYPE_STATUS_MEMORY = 0x0040,
        CSPTYPE_STATUS_HIGH_VOLTAGE = 0x0020,
        CSPTYPE_STATUS_POWER_SUPPLY = 0x0010,
        CSPTYPE_STATUS_REC_ERR = 0x0008,
        CSPTYPE_STATUS_WRI_ERR = 0x0004,
        CSPTYPE_STATUS_SAT_CPT = 0x0002,
        CSPTYPE_STATUS_HS = 0x0001,
        CSPTYPE_STATUS_OK = 0x0000
    }

    /// <summary>
    /// Each name with SI has an even code, and the US name beside it has the next odd code, for
    /// example GAMMA_SI_Sv 0x0C and GAMMA_US_rem 0x0D. The low bit thus equals the
    /// E_UNIT_SYSTEM_TYPE value (SI 0, US 1). GAMMA_CARD and CONTA_CARD alias 0x0B and 0x05, so
    /// those numbers may print under either name.
    /// </summary>
    public enum E_CSPTYPE_CODE_UNIT
    {
        CSPTYPE_UNIT_CARD = 0x0016,
        CSPTYPE_UNIT_CONTA_ALPHABETA_US_CPM = 0x0015,
        CSPTYPE_UNIT_CONTA_ALPHABETA_SI_cps = 0x0014,
        CSPTYPE_UNIT_SPECTRE_US_rempH = 0x0013,
        CSPTYPE_UNIT_SPECTRE_SI_SvpH = 0x0012,
        CSPTYPE_UNIT_SPECTRE_US_rem = 0x0011,
        CSPTYPE_UNIT_SPECTRE_SI_Sv = 0x0010,
        CSPTYPE_UNIT_GAMMA_US_rempH = 0x000F,
        CSPTYPE_UNIT_GAMMA_SI_SvpH = 0x000E,
        CSPTYPE_UNIT_GAMMA_US_rem = 0x000D,
        CSPTYPE_UNIT_GAMMA_SI_Sv = 0x000C,
        CSPTYPE_UNIT_GAMMA_CARD = 0x000B,
        CSPTYPE_UNIT_GAMMA_US_RpH = 0x000B,
        CSPTYPE_UNIT_GAMMA_SI_Sv_EQpH = 0x000A,
        CSPTYPE_UNIT_GAMMA_US_R = 0x0009,
        CSPTYPE_UNIT_GAMMA_SI_Sv_EQ = 0x0008,
        CSPTYPE_UNIT_GAMMA_US_CPS = 0x0007,
        CSPTYPE_UNIT_GAMMA_SI_cps = 0x0006,
        CSPTYPE_UNIT_CONTA_CARD = 0x0005,
        CSPTYPE_UNIT_CONTA_US_DPM_EQp100cm2 = 0x0005,
        CSPTYPE_UNIT_CONTA_SI_BQ_EQpcm2 = 0x0004,
        CSPTYPE_UNIT_CONTA_US_DPM_EQ = 0x0003,
        CSPTYPE_UNIT_CONTA_SI_BQ_EQ = 0x0002,
        CSPTYPE_UNIT_CONTA_US_CPM = 0x0001,
        CSPTYPE_UNIT_CONTA_SI_cps = 0x0000
    }

    public enum E_CSPTYPE_RF_DEVICE_TYPE
    {
        CSPTYPE_RF_DEVICE_CARD = 2,
        CSPTYPE_RF_DEVICE_SUP = 1,
        CSPTYPE_RF_DEVICE_REP = 0
    }

    public enum E_CSP_CONNECTION_STATE
    {
        CSP_CONNECTION_CARD = 5,
        CSP_CONNECTION_UNKNOWN = 4,
        CSP_CONNECTION_MAX = 3,
        CSP_CONNECTION_NORESPONSE = 2,
        CSP_CONNECTION_DISCONNECT = 1,
        CSP_CONNECTION_CONNECT = 0
    }

    /// <summary>
    /// Stored as Event in CSP_STATUS_OBJ, CSP_EVENT_OBJ, CSP_SUPREP_OBJ and CSP_ALARM_OBJ, with
    /// values from NEW_OBJ 0 to DELETED_OBJ 3.
    /// </summary>
    public enum E_CSP_EVENT_TYPE
    {
        CSP_EVENT_CARD = 4,
        CSP_EVENT_DELETED_OBJ = 3,
        CSP_EVENT_UPDATE_INT = 2,
        CSP_EVENT_UPDATE_OBJ = 1,
        CSP_EVENT_NEW_OBJ = 0
    }

    public enum E_CSP_LOG_CATEGORY
    {
        CSP_LOG_CATEGORY_CARD = 8,
        CSP_LOG_CATEGORY_COMMUNICATION = 7,
        CSP_LOG_CATEGORY_INTERFACE = 6,
        CSP_LOG_CATEGORY_SCAN = 5,
        CSP_LOG_CATEGORY_NAVIGATE = 4,
        CSP_LOG_CATEGORY_NONE = 3,
        CSP_LOG_CATEGORY_PROTOCOLE = 2,
        CSP_LOG_CATEGORY_MEASURE = 1,
        CSP_LOG_CATEGORY_DATA = 0
    }

    public enum E_CSP_LOG_LEVEL
    {
        CSP_LOG_CARD = 5,
        CSP_LOG_FAILURE = 4,
        CSP_LOG_ALERT = 3,
        CSP_LOG_WARNING = 2,
        CSP_LOG_INFO = 1,
        CSP_LOG_DEBUG = 0
    }

    public enum E_CSP_MEDIUM_TYPE
    {
        CSP_MEDIUM_CARD = 7,
        CSP_MEDIUM_RF = 6,
        CSP_MEDIUM_BLUETOOTH = 5,
        CSP_MEDIUM_ETHERNET = 4,
        CSP_MEDIUM_WIFI = 3,
        CSP_MEDIUM_LAN = 2,
        CSP_MEDIUM_RS485 = 1,
        CSP_MEDIUM_SERIAL = 0
    }

    /// <summary>
    /// Stored as ProbeStatus in CSP_EVENT_OBJ, from NONE 0 to VALID 2.
    /// </summary>
    public enum E_CSP_PROBE_STATUS
    {
        CSP_PROBE_STATUS_CARD = 3,
        CSP_PROBE_VALID = 2,
        CSP_PROBE_NOPLUGGIN = 1,
        CSP_PROBE_NONE = 0
    }

    public enum E_CSP_QUEUE_TYPE
    {
        CSP_QUEUE_CARD = 5,
        CSP_QUEUE_MESURE = 4,
        CSP_QUEUE_STATUS = 3,
        CSP_QUEUE_ALERT = 2,
        CSP_QUEUE_ALARM = 1,
        CSP_QUEUE_CONNECT = 0
    }

    public enum E_CSP_SCAN_EVENT_TYPE
    {
        CSP_SCAN_CARD = 2,
        CSP_SCAN_END = 1,
        CSP_SCAN_START = 0
    }

    /// <summary>
    /// X is declared last but has value 5, between GAMMA 4 and INTEGRATED_NEUTRON 6, so values 0 to
    /// 10 are contiguous. Used once per channel as RadType0/RadType1 in CSP_MEASURE_OBJ and
    /// RadiationType0/RadiationType1 in CSP_PROBE.
    /// </summary>
    public enum E_RAD_TYPE
    {
        RADIATION_TYPES_CARD = 11,
        UNKNOWN = 10,
        ALPHA_BETA = 9,
        ALPHA_BETA_GAMMA = 8,
        NEUTRON = 7,
        INTEGRATED_NEUTRON = 6,
        GAMMA = 4,
        INTEGRATED_GAMMA = 3,
        BETA = 2,
        ALPHA = 1,
        RADIATION_NONE = 0,
        X = 5
    }

    /// <summary>
    /// Stored as Scheduler in CSPCTL_PARAM_MEASURE, from NORMAL 0 to NETWORK_BROADCAST 2.
    /// </summary>
    public enum E_SCHEDULER_TYPE
    {
        SCHEDULER_CARD = 3,
        SCHEDULER_NETWORK_BROADCAST = 2,
        SCHEDULER_NETWORK = 1,
        SCHEDULER_NORMAL = 0
    }

    public enum E_SEARCH_METHOD_TYPE
    {
        SEARCH_METHOD_CARD = 2,
        PERMANENT_SEARCH = 1,
        ON_DEMAND_SEARCH = 0
    }

    public enum E_UNIT_SYSTEM_TYPE
    {
        UNIT_SYSTEM_CARD = 2,
        UNIT_SYSTEM_US = 1,
        UNIT_SYSTEM_SI = 0
    }
}
