// Does the control processor's part for the module on the stand-in runtime: creates and starts it,
// routes each typed line "NAME$ value" to that input, and prints each value the module gives an
// output and each Trace line. Whoever types the RX$ lines plays the bath controller.
using System.Reflection;
using Crestron.Logos.SplusObjects;
using UserModule_VELVIRIA;

var module = new UserModuleClass_VELVIRIA("VELVIRIA", "1", CrestronStringEncoding.eEncodingASCII);
module.LogosSplusInitialize();

// Names come from the module's own signal members: X__DOLLAR__ is X$, an array's elements X$[1], X$[2], ...
var inputs = new Dictionary<string, object>();
var outputNames = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
foreach (var field in typeof(UserModuleClass_VELVIRIA).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.EndsWith("__DOLLAR__")))
{
    string name = field.Name.Replace("__DOLLAR__", "$");
    object value = field.GetValue(module);
    var signals = value is IEnumerable<object> array ? array.Select((s, i) => ($"{name}[{i + 1}]", s)) : new[] { (name, value) };
    foreach (var (signalName, signal) in signals)
    {
        if (signal is DigitalInput or AnalogInput or StringInput) inputs[signalName] = signal;
        else outputNames[signal] = signalName;
    }
}

module.OutputChanged += (output, value) => Console.WriteLine($"{outputNames[output]} = {Escape(value)}");
module.Traced += Console.WriteLine;
module.FunctionMain(null);

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] parts = line.Split(' ', 2);
    string name = parts[0], text = parts.Length > 1 ? parts[1] : "";
    if (name == "wait")
    {
        if (int.TryParse(text, out int time)) Thread.Sleep(time * 10);
        else Console.WriteLine($"cannot read the time of: {line}");
        continue;
    }
    if (!inputs.TryGetValue(name, out object input))
        Console.WriteLine($"no input named {name}");
    else switch (input)
    {
        case StringInput serial:
            serial.SetValue(text.Replace("\\r", "\r").Replace("\\0", "\0"));
            break;
        case DigitalInput digital when text is "0" or "1":
            digital.SetValue(ushort.Parse(text));
            break;
        case AnalogInput analog when ushort.TryParse(text, out ushort number):
            analog.SetValue(number);
            break;
        default:
            Console.WriteLine($"cannot read the value of {name}: {text}");
            break;
    }
    // A controller's reply comes a little after the frame.
    Thread.Sleep(100);
}

static string Escape(string text) => string.Concat(text.Select(c => c switch
{
    '\r' => "\\r",
    '\0' => "\\0",
    _ when char.IsControl(c) => $"\\x{(int)c:X2}",
    _ => c.ToString(),
}));
