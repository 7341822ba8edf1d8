// Monitor MEDIUM_TYPE PORT_OR_ADDRESS [ALERT ALARM]: finds the probe on that medium, connects it and prints
// three measures with every status, alert and alarm message that comes. Thresholds are channel 0's.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using CSPInterfaceDotNet;
using static CSPInterfaceDotNet.CSPDll;
using static CSPInterfaceDotNet.E_CSPCTL_FUNCTION;

// Parses the medium from the first argument, starts the library's debug log and session, runs an
// on-demand search at the given port or address, and reads the connect message for the found
// probe's handle. Optional thresholds are written before the probe is connected. Up to three
// measures are then printed, each followed by the status, alert and alarm messages read after it.
// Io carries every write and action, and the invariant culture makes threshold parsing and
// printing use a dot.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var type = Enum.Parse<E_CSP_MEDIUM_TYPE>("CSP_MEDIUM_" + args[0], true);
// Relies on enum order: every medium from LAN through ETHERNET takes args[1] as IP_Address, and
// any other medium takes it as NameSerial.
bool ip = type is >= E_CSP_MEDIUM_TYPE.CSP_MEDIUM_LAN and <= E_CSP_MEDIUM_TYPE.CSP_MEDIUM_ETHERNET;
string log = Path.Combine(Path.GetTempPath(), "Monitor.log");
CSPLogConfigure(log, E_CSP_LOG_LEVEL.CSP_LOG_DEBUG);
CSPLogStart();
CSPOpen();
try
{
    Io(0, CSPCTL_FCT_WRITE_SEARCH_CSPDEVICE_PARAM, new CSP_MEDIUM { MediumType = type, NameSerial = ip ? "" : args[1], IP_Address = ip ? args[1] : "" });
    Io(0, CSPCTL_FCT_ACTION_START_SEARCH_CSPDEVICE, (int)E_SEARCH_METHOD_TYPE.ON_DEMAND_SEARCH);
    var found = new CSP_EVENT_OBJ();
    GetCSPConnectMessage(ref found);
    Console.WriteLine($"probe {found.Probe.CodeName} {found.Probe.SerialNumber} on {type} {args[1]}");
    // Thresholds are written only when both are given, so a lone alert value is ignored.
    if (args.Length > 3)
        Io(found.hCSPDevice, CSPCTL_FCT_WRITE_BOTH_ALARM_PARAM, new CSPCTL_PARAM_ALARM { AlertThreshold = { Value0 = float.Parse(args[2]) }, AlarmThreshold = { Value0 = float.Parse(args[3]) } });
    Io(found.hCSPDevice, CSPCTL_FCT_ACTION_CONNECT_PROBE);
    var (measure, status, alarm) = (new CSP_MEASURE_OBJ(), new CSP_STATUS_OBJ(), new CSP_ALARM_OBJ());
    for (int i = 0; i < 3 && GetCSPMeasureMessage(ref measure) > 0; i++)
    {
        Console.WriteLine($"measure {i + 1}: {measure.InstantaneousValue.Value0} {measure.InstantaneousValue.Value1} {measure.Unit}");
        while (GetCSPStatusMessage(ref status) > 0)
            Console.WriteLine($"status {status.Event}: {status.Status}");
        // The || short-circuits, so alarms are read only once no alert message is returned.
        while (GetCSPAlertMessage(ref alarm) > 0 || GetCSPAlarmMessage(ref alarm) > 0)
            Console.WriteLine($"{alarm.AlarmType} {alarm.Event}: {alarm.Value.Value0} against {alarm.Threshold.Value0}");
    }
}
finally
{
    // Runs even when Io throws, so the session is closed and the log path printed.
    CSPClose();
    Console.WriteLine($"log: {log}");
}

// A write or an action with its input (a struct, or an enum as int) marshalled in; throws on an error.
static void Io(nint device, E_CSPCTL_FUNCTION code, object input = null)
{
    // With no input the buffer stays 0 and its size is passed as 0.
    nint buffer = input == null ? 0 : Marshal.AllocHGlobal(Marshal.SizeOf(input));
    if (input != null)
        Marshal.StructureToPtr(input, buffer, false);
    uint bytes = 0;
    var err = CSPIoControl(device, code, buffer, input == null ? 0 : (uint)Marshal.SizeOf(input), 0, 0, ref bytes);
    Marshal.FreeHGlobal(buffer);
    if (err != E_CSPCTL_ERR.CSPCTL_ERR_NONE)
        throw new InvalidOperationException($"{code}: {err}");
}
