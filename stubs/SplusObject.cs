// Stand-in for the control processor's SIMPL+ runtime (no registry serves it): the base of a user
// module, its waits and the small types the module's start-up code names.
namespace Crestron.Logos.SplusObjects;

/// <summary>
/// A user module as the processor holds it: its signals by index, its waits, and what it reports
/// to its host (each value given to an output, each Trace line).
/// </summary>
public abstract class SplusObject
{
    public readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new();
    public readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new();
    public readonly Dictionary<uint, StringInput> m_StringInputList = new();
    public readonly Dictionary<uint, DigitalOutput> m_DigitalOutputList = new();
    public readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new();
    public readonly Dictionary<uint, StringOutput> m_StringOutputList = new();

    protected SplusStructureBase NVRAM;

    readonly Dictionary<string, Wait> waits = new();

    /// <summary>Each value the module gives an output: the output, and the value as text.</summary>
    public event Action<object, string> OutputChanged;

    /// <summary>Each Trace line; with nobody listening it goes to the console.</summary>
    public event Action<string> Traced;

    protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding) { }

    public abstract object FunctionMain(object obj);

    public abstract void LogosSplusInitialize();

    public abstract void LogosSimplSharpInitialize();

    protected SplusExecutionContext SplusThreadStartCode(object eventInfo) => new();

    protected SplusExecutionContext SplusFunctionMainStartCode() => new();

    protected void ObjectCatchHandler(Exception e) => Trace(e.ToString());

    protected void ObjectFinallyHandler(object eventInfo = null) { }

    protected void Trace(string message) => (Traced ?? Console.WriteLine)(message);

    protected void MakeString(CrestronString target, string format, params object[] args) => target.UpdateValue(string.Format(format, args));

    protected void MakeString(StringOutput target, string format, params object[] args) => target.UpdateValue(string.Format(format, args));

    /// <summary>
    /// Runs the callback once, on a thread of its own, after the time unless CancelWait(name) comes
    /// first. A wait whose name is still pending is not started again.
    /// </summary>
    protected void CreateWait(string name, int time, WaitFunction callback)
    {
        var wait = new Wait(waits, name);
        lock (waits)
        {
            if (!waits.TryAdd(name, wait)) return;
        }
        StartThread(() =>
        {
            Thread.Sleep(time * 10);
            if (wait.Pending) callback(wait);
        });
    }

    protected void CancelWait(string name)
    {
        lock (waits) waits.Remove(name);
    }

    internal void ReportOutput(object output, string value) => OutputChanged?.Invoke(output, value);

    /// <summary>As on the processor, each event runs on a thread of its own; a background one, so the process can exit.</summary>
    internal static void StartThread(Action action) => new Thread(() => action()) { IsBackground = true }.Start();
}

public delegate void WaitFunction(object stateInfo);

public class Wait
{
    readonly Dictionary<string, Wait> list;
    readonly string name;

    internal Wait(Dictionary<string, Wait> list, string name)
    {
        this.list = list;
        this.name = name;
    }

    internal bool Pending
    {
        get { lock (list) return list.GetValueOrDefault(name) == this; }
    }

    public void RemoveFromList()
    {
        lock (list)
        {
            if (list.GetValueOrDefault(name) == this) list.Remove(name);
        }
    }
}

public class SplusExecutionContext
{
    public int SourceCodeLine;
}

[AttributeUsage(AttributeTargets.Class)]
public class SplusStructAttribute : Attribute
{
    public SplusStructAttribute(int index, bool option1, bool option2) { }
}

public class SplusStructureBase
{
    public SplusStructureBase(SplusObject owner) { }

    /// <summary>Gathers the members to keep across restarts; the module's NVRAM has none, and the stand-in keeps nothing.</summary>
    public void PopulateCustomAttributeList(bool isNvram) { }
}

public class SocketInfo
{
    public SocketInfo(int socketCount, SplusObject owner) { }

    public string ResolveHostName(string hostName) => System.Net.Dns.GetHostAddresses(hostName)[0].ToString();
}

public static class InitialParametersClass
{
    public static Func<string, string> ResolveHostName;
}
