// Stand-in for the control processor's SIMPL+ runtime (no registry serves it): its function library.
// Positions count from 1; times are hundredths of a second.
using Crestron.Logos.SplusObjects;

namespace Crestron.Logos.SplusLibrary;

public static class Functions
{
    public static bool TestForTrue(int value) => value != 0;

    public static ushort BoolToInt(bool value) => (ushort)(value ? 1 : 0);

    public static ushort Not(int value) => BoolToInt(value == 0);

    public static int Length(CrestronString source) => source.ToString().Length;

    /// <summary>Position of the first match, or 0 when there is none.</summary>
    public static int Find(string match, CrestronString source) => source.ToString().IndexOf(match, StringComparison.Ordinal) + 1;

    /// <summary>Takes out of source and returns all up to and including the first match; "" when there is none.</summary>
    public static string Remove(string match, CrestronString source) => source.RemoveThrough(match);

    public static string Left(CrestronString source, int count)
    {
        string text = source.ToString();
        return text[..Math.Min(count, text.Length)];
    }

    /// <summary>The number written by the leading digits; 0 when there are none.</summary>
    public static int Atoi(string text)
    {
        int value = 0;
        foreach (char c in text)
        {
            if (!char.IsAsciiDigit(c)) break;
            value = value * 10 + (c - '0');
        }
        return value;
    }

    public static string Chr(int code) => ((char)code).ToString();

    /// <summary>Takes the first byte off the buffer; 0 when the buffer is empty.</summary>
    public static int GetC(BufferInput buffer) => Remove(Left(buffer, 1), buffer) is [var first, ..] ? first : 0;

    public static void ClearBuffer(BufferInput buffer) => buffer.UpdateValue("");

    /// <summary>Sets the output to 1, and back to 0 after the time, without blocking.</summary>
    public static void Pulse(int time, DigitalOutput output)
    {
        output.Value = 1;
        Task.Delay(time * 10).ContinueWith(_ => output.Value = 0);
    }

    public static void Delay(int time) => Thread.Sleep(time * 10);
}
