// Stand-in for the control processor's SIMPL+ runtime (no registry serves it): the module's strings.
namespace Crestron.Logos.SplusObjects;

public enum CrestronStringEncoding { eEncodingASCII }

/// <summary>
/// Text of at most the length it is made with; longer text is cut to that length. Event threads
/// share these strings, so every access takes a lock and reads the text fresh.
/// </summary>
public class CrestronString
{
    readonly object gate = new();
    readonly int maxLength;
    string text = "";

    public CrestronString(CrestronStringEncoding encoding, int maxLength, SplusObject owner)
    {
        this.maxLength = maxLength;
    }

    public void UpdateValue(string value)
    {
        lock (gate) text = Cut(value);
    }

    internal void Append(string value)
    {
        lock (gate) text = Cut(text + value);
    }

    /// <summary>Takes off the front all up to and including the first match; "" when there is none.</summary>
    internal string RemoveThrough(string match)
    {
        lock (gate)
        {
            int at = text.IndexOf(match, StringComparison.Ordinal);
            if (at < 0) return "";
            string taken = text[..(at + match.Length)];
            text = text[taken.Length..];
            return taken;
        }
    }

    string Cut(string value) => value.Length > maxLength ? value[..maxLength] : value;

    public override string ToString()
    {
        lock (gate) return text;
    }

    public static implicit operator string(CrestronString value) => value.ToString();
}
