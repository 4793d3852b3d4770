using System.Diagnostics;
using System.Reflection;
using Crestron.Logos.SplusObjects;
using UserModule_VELVIRIA;

// The module's send loop spins while it waits for a reply; one module at a time keeps the
// tests' timing close to the module's own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelviriaTests;

/// <summary>
/// Makes and starts the module as its host does, drives its inputs through the runtime's host
/// side and records every value it gives an output, with the time it came.
/// </summary>
sealed class Host
{
    /// <summary>The startup procedure's frames, in the order they go out.</summary>
    public static readonly string[] StartupFrames =
    {
        "BOM2_101_2?\r", "BOM2_101_3?\r", "BOM2_101_4?\r", "BOM2_101_5?\r", "BOM2_101_6?\r", "BOM2_101_7?\r",
        "BOM2_101_8?\r", "BOM2_101_9?\r", "BOM2_101_1?\r", "BOM2_801_1!\r", "BOM2_001?\r", "BOM2_003?\r",
    };

    public readonly UserModuleClass_VELVIRIA Module = new("VELVIRIA", "1", CrestronStringEncoding.eEncodingASCII);
    readonly List<string> traces = new();
    readonly List<(object Output, string Value, TimeSpan At)> changes = new();
    readonly Stopwatch clock = Stopwatch.StartNew();
    int framesTaken;

    public Host()
    {
        Module.OutputChanged += (output, value) => { lock (changes) changes.Add((output, value, clock.Elapsed)); };
        Module.Traced += line => { lock (traces) traces.Add(line); };
        Module.LogosSplusInitialize();
        Module.FunctionMain(null);
    }

    /// <summary>"NAME$" or "NAME$[i]", found among the module's own signal members.</summary>
    public object Signal(string name)
    {
        string[] parts = name.Split('[', ']');
        object signal = typeof(UserModuleClass_VELVIRIA)
            .GetField(parts[0].Replace("$", "__DOLLAR__"), BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Module);
        return parts.Length > 1 ? ((IEnumerable<object>)signal).ElementAt(int.Parse(parts[1]) - 1) : signal;
    }

    public void Set(string name, ushort value)
    {
        if (Signal(name) is DigitalInput digital) digital.SetValue(value);
        else ((AnalogInput)Signal(name)).SetValue(value);
    }

    public void Set(string name, string text) => ((StringInput)Signal(name)).SetValue(text);

    public void Push(string name)
    {
        Set(name, 1);
        Set(name, 0);
    }

    public void Rx(string text) => Set("RX$", text);

    /// <summary>Sets the frame inputs and pushes SEND_COMMAND$ (or SEND_QUERY$).</summary>
    public void Send(string command, string parameter, bool query = false)
    {
        Set("FRAME_COMMAND$", command);
        Set("FRAME_PARAMETER$", parameter);
        Push(query ? "SEND_QUERY$" : "SEND_COMMAND$");
    }

    public void Dispensers(ushort temp, ushort depth, params ushort[] volumes)
    {
        Set("NEW_BATH_TEMP$", temp);
        Set("NEW_BATH_DEPTH$", depth);
        for (int i = 0; i < volumes.Length; i++) Set($"NEW_BATH_DISP$[{i + 1}]", volumes[i]);
    }

    public List<string> Traces()
    {
        lock (traces) return traces.ToList();
    }

    public List<(string Value, TimeSpan At)> Changes(string output)
    {
        object signal = Signal(output);
        lock (changes) return changes.Where(c => c.Output == signal).Select(c => (c.Value, c.At)).ToList();
    }

    public List<string> Values(string output) => Changes(output).Select(c => c.Value).ToList();

    /// <summary>Polls until the output has been given at least count values, or 8 s have gone.</summary>
    public List<string> WaitFor(string output, int count)
    {
        Until(() => Values(output).Count >= count);
        return Values(output);
    }

    /// <summary>The next frame on TX$ that this test has not taken yet; null when none comes.</summary>
    public string NextFrame() => WaitFor("TX$", ++framesTaken).ElementAtOrDefault(framesTaken - 1);

    /// <summary>Takes each frame in turn and answers it with OK_ and its code, as the controller does.</summary>
    public void ExpectAnswered(params string[] frames)
    {
        foreach (string frame in frames)
        {
            Assert.Equal(frame, NextFrame());
            Rx("OK_" + frame.Substring(5, 3) + "\r");
        }
    }

    public static bool Until(Func<bool> condition, int milliseconds = 8000)
    {
        var waited = Stopwatch.StartNew();
        while (!condition() && waited.ElapsedMilliseconds < milliseconds) Thread.Sleep(10);
        return condition();
    }

    /// <summary>Gives the module's threads time to act where a test checks that nothing comes out.</summary>
    public static void Quiet() => Thread.Sleep(300);

    /// <summary>
    /// A status reply: temp 37, the level, the bath state, shower state 1, shower temp 42, flow 0,
    /// preset 3, the plug, presence 1, desired temp 38 and desired depth 120.
    /// </summary>
    public static string Status(char bath = '3', string level = "060", char plug = '2') =>
        $"OK_001_37{level}{bath}14203{plug}138120\r";
}
