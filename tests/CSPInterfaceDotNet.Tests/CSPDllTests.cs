/*
 * Exercises the CSP library's open and close, logging, probe search, connection, configuration,
 * measure, status, alert and RF network calls. Io<T> is the one route to CSPIoControl: it marshals
 * an optional input into unmanaged memory, lends an output buffer sized for a count of T, and
 * unmarshals as many whole items as the reported byte count covers. Ok, Add, Search and Read are
 * thin wrappers over it. Asynchronous results arrive through the GetCSP*Message queues, which
 * Drain empties and Measure polls once. FindProbe chains Add, an on-demand search and an optional
 * connect, and most tests start from it.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using static CSPInterfaceDotNet.CSPDll;
using static CSPInterfaceDotNet.E_CSPCTL_ERR;
using static CSPInterfaceDotNet.E_CSPCTL_FUNCTION;
using static CSPInterfaceDotNet.E_CSP_CONNECTION_STATE;
using static CSPInterfaceDotNet.E_CSP_EVENT_TYPE;
using static CSPInterfaceDotNet.E_CSP_MEDIUM_TYPE;
using static CSPInterfaceDotNet.E_SEARCH_METHOD_TYPE;

namespace CSPInterfaceDotNet.Tests;

// Calls CSPDll on the stand-in, CSP_STUB_RATE unset (a field of 1 and 0); each test opens and closes it.
public sealed class CSPDllTests : IDisposable
{
    /// <summary>
    /// Matches the GetCSP*Message functions, which fill the referenced message and return how many
    /// they delivered, with 0 once the queue is empty.
    /// </summary>
    delegate uint Getter<T>(ref T message);

    public CSPDllTests() => CSPOpen();

    public void Dispose() => CSPClose();

    static CSP_MEDIUM Medium(E_CSP_MEDIUM_TYPE type, string name) =>
        new() { MediumType = type, NameSerial = type == CSP_MEDIUM_LAN ? "" : name, IP_Address = type == CSP_MEDIUM_LAN ? name : "" };

    // CSPIoControl with input (a struct, or an enum as int) marshalled in, and room for capacity items of T out.
    static E_CSPCTL_ERR Io<T>(nint device, E_CSPCTL_FUNCTION code, object input, int capacity, out T[] items, out uint bytes)
    {
        // inSize is 0 when there is no input. The output buffer holds capacity elements of T, so
        // capacity 3 of CSP_MEDIUM gets 3 * SizeOf<CSP_MEDIUM> bytes.
        int size = Marshal.SizeOf<T>(), inSize = input == null ? 0 : Marshal.SizeOf(input);
        nint inBuffer = Marshal.AllocHGlobal(inSize), outBuffer = Marshal.AllocHGlobal(size * capacity);
        if (input != null)
            Marshal.StructureToPtr(input, inBuffer, false);
        bytes = 1;
        // A null pointer replaces the input buffer when there is no input, and replaces the output
        // buffer when capacity is 0. bytes comes back as the byte count written, or, on a
        // too-small buffer, the count needed (see OpenAndClose).
        var err = CSPIoControl(device, code, input == null ? 0 : inBuffer, (uint)inSize, capacity == 0 ? 0 : outBuffer, (uint)(size * capacity), ref bytes);
        // Only a success is unmarshalled. bytes / size drops any partial element, so two stored
        // media read with capacity 3 yield exactly 2 items.
        items = Enumerable.Range(0, err == CSPCTL_ERR_NONE ? (int)bytes / size : 0).Select(i => Marshal.PtrToStructure<T>(outBuffer + i * size)).ToArray();
        // Both buffers are freed on success and on error alike, after items has been materialised
        // from outBuffer by ToArray.
        Marshal.FreeHGlobal(inBuffer);
        Marshal.FreeHGlobal(outBuffer);
        return err;
    }

    /// <summary>
    /// The overload for calls with no output: capacity 0, with byte only as a placeholder element
    /// type.
    /// </summary>
    static E_CSPCTL_ERR Io(nint device, E_CSPCTL_FUNCTION code, object input = null) => Io(device, code, input, 0, out byte[] _, out _);

    static void Ok(nint device, E_CSPCTL_FUNCTION code, object input = null) => Assert.Equal(CSPCTL_ERR_NONE, Io(device, code, input));

    /// <summary>
    /// Search parameters are global, so device handle 0 is used rather than a probe.
    /// </summary>
    static E_CSPCTL_ERR Add(CSP_MEDIUM medium) => Io(0, CSPCTL_FCT_WRITE_SEARCH_CSPDEVICE_PARAM, medium);

    /// <summary>
    /// The enum is boxed as int, so Io marshals a 4-byte input.
    /// </summary>
    static E_CSPCTL_ERR Search(E_SEARCH_METHOD_TYPE method) => Io(0, CSPCTL_FCT_ACTION_START_SEARCH_CSPDEVICE, (int)method);

    static T[] Read<T>(nint device, E_CSPCTL_FUNCTION code, int capacity = 1)
    {
        Assert.Equal(CSPCTL_ERR_NONE, Io(device, code, null, capacity, out T[] items, out _));
        return items;
    }

    static List<T> Drain<T>(Getter<T> get)
    {
        var messages = new List<T>();
        // Keeps calling the getter and collecting each message until it reports 0, so the result
        // holds the whole queue in arrival order.
        for (T message = default; get(ref message) > 0;)
            messages.Add(message);
        return messages;
    }

    // Polls the measure queue once: with it empty, that is one notify period.
    static CSP_MEASURE_OBJ Measure()
    {
        var measure = new CSP_MEASURE_OBJ();
        Assert.Equal(1u, GetCSPMeasureMessage(ref measure));
        return measure;
    }

    // Adds a medium and searches on demand: the probe found there, connected or not.
    static nint FindProbe(E_CSP_MEDIUM_TYPE type, string name, bool connect = true)
    {
        // The Add result is not checked here; tests that care about it assert it themselves.
        Add(Medium(type, name));
        Assert.Equal(CSPCTL_ERR_NONE, Search(ON_DEMAND_SEARCH));
        // Assert.Single fails unless the search produced exactly one connect message. Draining
        // also clears that message, so later drains see only events caused after this point.
        nint probe = Assert.Single(Drain<CSP_EVENT_OBJ>(GetCSPConnectMessage)).hCSPDevice;
        if (connect)
            Ok(probe, CSPCTL_FCT_ACTION_CONNECT_PROBE);
        return probe;
    }

    [Fact]
    public void OpenAndClose()
    {
        // Closes the library the constructor opened, so the next steps see its closed state.
        CSPClose();
        var (scan, found, suprep, measure, alarm, status) = (new CSP_SCAN_OBJ(), new CSP_EVENT_OBJ(), new CSP_SUPREP_OBJ(), new CSP_MEASURE_OBJ(), new CSP_ALARM_OBJ(), new CSP_STATUS_OBJ());
        // Summing the seven getter results asserts that every queue delivers nothing while the
        // library is closed.
        Assert.Equal(0u, GetCSPScanMessage(ref scan) + GetCSPConnectMessage(ref found) + GetCSPSupRepMessage(ref suprep) + GetCSPMeasureMessage(ref measure)
            + GetCSPAlarmMessage(ref alarm) + GetCSPAlertMessage(ref alarm) + GetCSPStatusMessage(ref status));
        var media = new[] { Medium(CSP_MEDIUM_SERIAL, "/dev/ttyS10"), Medium(CSP_MEDIUM_LAN, "127.100.200.10"), Medium(CSP_MEDIUM_RS485, "") };
        Assert.Equal(CSPCTL_ERR_INIT, Add(media[0]));
        CSPOpen();
        // An RS485 medium with an empty name is rejected, so only the first two media are stored.
        Assert.Equal(new[] { CSPCTL_ERR_NONE, CSPCTL_ERR_NONE, CSPCTL_ERR_ARG_INVALID_COM }, media.Select(Add));
        // Capacity 1 is too small for two media. The call fails, and bytes reports the space
        // needed, which is checked on the next line as 2 * SizeOf<CSP_MEDIUM>.
        Assert.Equal(CSPCTL_ERR_ARG_BUF_OUT_SIZE, Io(0, CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM, null, 1, out CSP_MEDIUM[] _, out uint bytes));
        Assert.Equal(2 * Marshal.SizeOf<CSP_MEDIUM>(), (int)bytes);
        Assert.Equal(media[..2], Read<CSP_MEDIUM>(0, CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM, 3));
        Assert.Equal(CSPCTL_ERR_ALREADY_RUNNING, CSPOpen());
        CSPClose();
        Assert.Equal(CSPCTL_ERR_INIT, Add(media[0]));
        CSPOpen();
        // After a close and reopen the search list is empty, so closing discards the stored media.
        Assert.Empty(Read<CSP_MEDIUM>(0, CSPCTL_FCT_READ_SEARCH_CSPDEVICE_PARAM, 3));
    }

    [Fact]
    public void LogToAFile()
    {
        string path = Path.GetTempFileName();
        CSPLogConfigure(path, E_CSP_LOG_LEVEL.CSP_LOG_WARNING);
        CSPLogStart();
        // Logging is on, so the malformed IP "127.0.0" is logged, while the valid serial add is
        // below the warning level.
        Assert.Equal((CSPCTL_ERR_NONE, CSPCTL_ERR_ARG_INVALID_IP), (Add(Medium(CSP_MEDIUM_SERIAL, "COM1")), Add(Medium(CSP_MEDIUM_LAN, "127.0.0"))));
        CSPLogPause();
        // The same warning is repeated while logging is paused, so the file must still hold only
        // the single line asserted next.
        Add(Medium(CSP_MEDIUM_LAN, "127.0.0"));
        Assert.EndsWith(" WARNING INTERFACE 0x20000001 23", Assert.Single(File.ReadAllLines(path)));
    }

    [Fact]
    public void FindProbes()
    {
        var media = new[] { Medium(CSP_MEDIUM_SERIAL, "COM1"), Medium(CSP_MEDIUM_LAN, "127.0.0.1") };
        Assert.All(media, medium => Add(medium));
        Assert.Equal((CSPCTL_ERR_NONE, CSPCTL_ERR_NONE), (Search(ON_DEMAND_SEARCH), Search(ON_DEMAND_SEARCH)));
        // Each on-demand search emits two scan messages, and their Event values concatenate to
        // "0101" across the two searches.
        Assert.Equal("0101", string.Concat(Drain<CSP_SCAN_OBJ>(GetCSPScanMessage).Select(scan => (int)scan.Event)));
        var found = Drain<CSP_EVENT_OBJ>(GetCSPConnectMessage);
        // Both searches together give one new-object event per medium, in the order added. Each
        // event echoes its medium marked disconnected, with a gamma probe.
        Assert.Equal(media.Select(medium => (CSP_EVENT_NEW_OBJ, medium with { ConnectionState = CSP_CONNECTION_DISCONNECT }, E_RAD_TYPE.GAMMA)), found.Select(f => (f.Event, f.Medium, f.Probe.RadiationType0)));
        // Capacity 3 leaves room for more handles than exist; the list must match the found
        // handles in order.
        var handles = Read<nint>(0, CSPCTL_FCT_READ_CSPDEVICE_LIST, 3);
        Assert.Equal(found.Select(f => f.hCSPDevice), handles);
        // Removing a medium deletes the probe found through it: one deleted event for handles[0],
        // after which that handle is refused with ARG_HANDLE.
        Ok(0, CSPCTL_FCT_ACTION_REMOVE_SEARCH_CSPDEVICE_PARAM, media[0]);
        Assert.Equal((CSP_EVENT_DELETED_OBJ, handles[0]), Drain<CSP_EVENT_OBJ>(GetCSPConnectMessage).Select(f => (f.Event, f.hCSPDevice)).Single());
        // On-demand searches leave no search running, so stopping reports ALREADY_NOT_SEARCHING. A
        // permanent search does stay active, so starting one twice reports ALREADY_SEARCHING.
        Assert.Equal((CSPCTL_ERR_ARG_HANDLE, CSPCTL_ERR_ALREADY_NOT_SEARCHING), (Io(handles[0], CSPCTL_FCT_ACTION_CONNECT_PROBE), Io(0, CSPCTL_FCT_ACTION_STOP_SEARCH_CSPDEVICE)));
        Assert.Equal((CSPCTL_ERR_NONE, CSPCTL_ERR_ALREADY_SEARCHING), (Search(PERMANENT_SEARCH), Search(PERMANENT_SEARCH)));
    }

    [Fact]
    public void ConnectAndDisconnectAProbe()
    {
        nint probe = FindProbe(CSP_MEDIUM_SERIAL, "COM1");
        Assert.Equal(CSPCTL_ERR_ALREADY_RUNNING, Io(probe, CSPCTL_FCT_ACTION_CONNECT_PROBE));
        Ok(probe, CSPCTL_FCT_ACTION_DISCONNECT_PROBE);
        // FindProbe drained the new-object event before connecting, so only the connect and
        // disconnect updates remain.
        var updates = Drain<CSP_EVENT_OBJ>(GetCSPConnectMessage);
        Assert.Equal(new[] { CSP_CONNECTION_CONNECT, CSP_CONNECTION_DISCONNECT }, updates.Select(f => f.Medium.ConnectionState));
        Assert.All(updates, f => Assert.Equal((CSP_EVENT_UPDATE_OBJ, E_CSP_PROBE_STATUS.CSP_PROBE_VALID), (f.Event, f.ProbeStatus)));
    }

    [Fact]
    public void SetAProbeUp()
    {
        // Parameters are written before connecting, and the final connect event is expected to
        // carry them.
        nint probe = FindProbe(CSP_MEDIUM_SERIAL, "COM1", connect: false);
        var measure = new CSPCTL_PARAM_MEASURE { Unit = E_CSPTYPE_CODE_UNIT.CSPTYPE_UNIT_GAMMA_SI_SvpH, NotifyPeriod = 250 };
        var status = new CSPCTL_PARAM_STATUS { NotifyPeriod = 500, SatThreshold = { Value1 = 8 } };
        var alarm = new CSPCTL_PARAM_ALARM { AlertThreshold = { Value0 = 1 }, AlarmThreshold = { Value0 = 3 }, Hysteresis = 0.5f };
        Ok(probe, CSPCTL_FCT_WRITE_MEASURE_PARAM, measure);
        Ok(probe, CSPCTL_FCT_WRITE_STATUS_PARAM, status);
        Ok(probe, CSPCTL_FCT_WRITE_BOTH_ALARM_PARAM, alarm);
        Ok(probe, CSPCTL_FCT_ACTION_SET_UNIT_SYSTEM, (int)E_UNIT_SYSTEM_TYPE.UNIT_SYSTEM_US);
        // With the US unit system selected, a counts-per-second SI unit is refused.
        Assert.Equal(CSPCTL_ERR_ARG_UNIT, Io(probe, CSPCTL_FCT_WRITE_SET_UNIT_PARAM, (int)E_CSPTYPE_CODE_UNIT.CSPTYPE_UNIT_CONTA_SI_cps));
        // An alarm threshold of 0.5 below the alert threshold of 1 is refused, and the read-back
        // below confirms the earlier alarm settings survive.
        Assert.Equal(CSPCTL_ERR_ARG_ALARM_THRESHOLD, Io(probe, CSPCTL_FCT_WRITE_BOTH_ALARM_PARAM, alarm with { AlarmThreshold = new() { Value0 = 0.5f } }));
        // The measure unit comes back converted to the US rem per hour unit after the unit system
        // switch; NotifyPeriod is unchanged.
        Assert.Equal(measure with { Unit = E_CSPTYPE_CODE_UNIT.CSPTYPE_UNIT_GAMMA_US_rempH }, Read<CSPCTL_PARAM_MEASURE>(probe, CSPCTL_FCT_READ_MEASURE_PARAM)[0]);
        Assert.Equal((status, alarm), (Read<CSPCTL_PARAM_STATUS>(probe, CSPCTL_FCT_READ_STATUS_PARAM)[0], Read<CSPCTL_PARAM_ALARM>(probe, CSPCTL_FCT_READ_BOTH_ALARM_PARAM)[0]));
        Ok(probe, CSPCTL_FCT_ACTION_CONNECT_PROBE);
        Assert.Equal(alarm, Assert.Single(Drain<CSP_EVENT_OBJ>(GetCSPConnectMessage)).Probe.AlarmSetting);
    }

    [Fact]
    public void Measures()
    {
        nint probe = FindProbe(CSP_MEDIUM_SERIAL, "COM1");
        for (uint count = 1; count <= 3; count++)
        {
            var m = Measure();
            // With the default rate, each period yields instantaneous values 1 and 0, and
            // integrated count and value equal to the period number. Integrated time grows by 1000
            // per period, so the third pass expects 3, 3 and 3000.
            Assert.Equal((probe, E_CSPTYPE_CODE_UNIT.CSPTYPE_UNIT_GAMMA_SI_SvpH, 1f, 0f, count, count, 1000 * count),
                (m.hCSPDevice, m.Unit, m.InstantaneousValue.Value0, m.InstantaneousValue.Value1, m.IntegratedValueCount.Value0, m.IntegratedValue.Value0, m.IntegratedTime));
        }
        Assert.True(Read<CSP_MEASURE_OBJ>(probe, CSPCTL_FCT_READ_LAST_MEASURE)[0] is { IsLastMeasure: true, IntegratedTime: 3000 });
        Ok(probe, CSPCTL_FCT_ACTION_DISCONNECT_PROBE);
        // Once disconnected, a current measure read fails with NO_PROBE instead of returning data.
        Assert.Equal(CSPCTL_ERR_NO_PROBE, Io(probe, CSPCTL_FCT_READ_CURRENT_MEASURE, null, 1, out CSP_MEASURE_OBJ[] _, out _));
    }

    [Fact]
    public void Status()
    {
        nint probe = FindProbe(CSP_MEDIUM_SERIAL, "COM1");
        // Thresholds of 0.5 sit between the two rates 1 and 0, so only the first value is expected
        // to saturate.
        Ok(probe, CSPCTL_FCT_WRITE_STATUS_PARAM, new CSPCTL_PARAM_STATUS { NotifyPeriod = 1000, SatThreshold = { Value0 = 0.5f, Value1 = 0.5f } });
        Measure();
        Assert.Equal(CSP_EVENT_UPDATE_OBJ, Drain<CSP_STATUS_OBJ>(GetCSPStatusMessage)[^1].Event);
        Assert.True(Read<CSP_STATUS_OBJ>(probe, CSPCTL_FCT_READ_CURRENT_STATUS)[0] is { SaturationState0: true, Status: E_CSPTYPE_CODE_STATUS.CSPTYPE_STATUS_SAT_CPT, SaturationState1: false } status && status.hCSPDevice == probe);
        // Asserts the struct layout puts hCSPDevice at offset 0.
        Assert.Equal(0, Marshal.OffsetOf<CSP_STATUS_OBJ>("hCSPDevice"));
    }

    [Fact]
    public void AlertsAndAlarms()
    {
        nint probe = FindProbe(CSP_MEDIUM_SERIAL, "COM1");
        // Each pass rewrites the alert threshold, then waits one measure period with the value at
        // 1. The expected events fit a clear level of threshold minus hysteresis 0.6: at 1.5 it is
        // 0.9, still below 1, so the alert stays; at 1.7 it is 1.1, above 1, so it ends. The
        // repeated 0.5 adds no new event.
        foreach (float alert in new[] { 0.5f, 0.5f, 1.5f, 1.7f })
        {
            Ok(probe, CSPCTL_FCT_WRITE_BOTH_ALARM_PARAM, new CSPCTL_PARAM_ALARM { AlertThreshold = { Value0 = alert }, AlarmThreshold = { Value0 = 2 }, Hysteresis = 0.6f });
            Measure();
        }
        var alerts = Drain<CSP_ALARM_OBJ>(GetCSPAlertMessage);
        Assert.Equal(new[] { (CSP_EVENT_NEW_OBJ, 1f, 0.5f), (CSP_EVENT_DELETED_OBJ, 1f, 1.7f) }, alerts.Select(m => (m.Event, m.Value.Value0, m.Threshold.Value0)));
        Assert.True(alerts[0].AlarmType == E_ALARM_TYPE.ALERT_ALARM_TYPE && alerts[0].hCSPDevice == probe);
        Assert.Equal(alerts[1], Read<CSP_ALARM_OBJ>(probe, CSPCTL_FCT_READ_LAST_ALERT)[0]);
        // The alarm threshold of 2 is never reached, so the alarm queue stays empty.
        Assert.Empty(Drain<CSP_ALARM_OBJ>(GetCSPAlarmMessage));
    }

    [Fact]
    public void RfNetwork()
    {
        nint probe = FindProbe(CSP_MEDIUM_RF, "RF1", connect: false);
        Ok(probe, CSPCTL_FCT_ACTION_CONNECT_CSPCOM);
        Ok(probe, CSPCTL_FCT_ACTION_DISCONNECT_CSPCOM);
        var messages = Drain<CSP_SUPREP_OBJ>(GetCSPSupRepMessage);
        Assert.Equal(new[] { (CSP_EVENT_NEW_OBJ, CSP_CONNECTION_DISCONNECT), (CSP_EVENT_UPDATE_OBJ, CSP_CONNECTION_CONNECT), (CSP_EVENT_UPDATE_OBJ, CSP_CONNECTION_DISCONNECT) }, messages.Select(m => (m.Event, m.Medium.ConnectionState)));
        Assert.True(messages[0] is { DeviceType: E_CSPTYPE_RF_DEVICE_TYPE.CSPTYPE_RF_DEVICE_SUP, Medium.NameSerial: "RF1" });
        // A LAN probe has no communication channel of this kind, so a CSPCOM connect is refused.
        Assert.Equal(CSPCTL_ERR_NO_COMM_CHANNEL, Io(FindProbe(CSP_MEDIUM_LAN, "127.0.0.1"), CSPCTL_FCT_ACTION_CONNECT_CSPCOM));
        E_SCHEDULER_TYPE Scheduler() => Read<CSPCTL_PARAM_MEASURE>(probe, CSPCTL_FCT_READ_MEASURE_PARAM)[0].Scheduler;
        Ok(probe, CSPCTL_FCT_WRITE_START_NETWORK);
        // Starting the network switches the measure scheduler to NETWORK, and a second start
        // reports ALREADY_RUNNING.
        Assert.Equal((E_SCHEDULER_TYPE.SCHEDULER_NETWORK, CSPCTL_ERR_ALREADY_RUNNING), (Scheduler(), Io(probe, CSPCTL_FCT_WRITE_START_NETWORK)));
        Ok(probe, CSPCTL_FCT_WRITE_STOP_NETWORK);
        Assert.Equal(E_SCHEDULER_TYPE.SCHEDULER_NORMAL, Scheduler());
    }

    [Fact]
    public void TheExampleRuns()
    {
        // Runs the Monitor example as a child process. The working directory is five levels above
        // the test's current directory, which the relative project path examples/Monitor depends
        // on.
        var start = new ProcessStartInfo("dotnet", "run --project examples/Monitor -- SERIAL COM1 2 3") { WorkingDirectory = "../../../../..", RedirectStandardOutput = true };
        // Overrides the default rate so each measure line is expected to show 2.5 and 0.
        start.Environment["CSP_STUB_RATE"] = "2.5,0";
        using var monitor = Process.Start(start);
        string output = monitor.StandardOutput.ReadToEnd();
        monitor.WaitForExit();
        // Requires a clean exit and exactly three measure lines with the overridden values and the
        // gamma SI unit.
        Assert.Equal((0, 3), (monitor.ExitCode, output.Split('\n').Count(line => line.StartsWith("measure") && line.EndsWith(" 2.5 0 CSPTYPE_UNIT_GAMMA_SI_SvpH"))));
        Assert.Contains("ALERT_ALARM_TYPE CSP_EVENT_NEW_OBJ", output);
        Assert.DoesNotContain("HIGH_ALARM_TYPE", output);
    }
}
