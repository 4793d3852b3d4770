// Stand-in for the control processor's SIMPL+ runtime (no registry serves it): the module's signals.
// The SetValue methods are the host's side: how a program that holds the module drives its inputs.
using System.Collections;

namespace Crestron.Logos.SplusObjects;

public class SignalEventArgs : EventArgs { }

public class InputChangeHandlerWrapper
{
    readonly Func<object, object> handler;

    public InputChangeHandlerWrapper(Func<object, object> handler, bool option)
    {
        this.handler = handler;
    }

    /// <summary>As on the processor, each event runs its handler on a thread of its own.</summary>
    internal void Start() => SplusObject.StartThread(() => handler(new SignalEventArgs()));
}

public class DigitalInput
{
    public readonly List<InputChangeHandlerWrapper> OnDigitalPush = new();

    public DigitalInput(uint index, SplusObject owner) { }

    public ushort Value { get; private set; }

    /// <summary>A change from 0 to 1 is a push.</summary>
    public void SetValue(ushort value)
    {
        bool push = Value == 0 && value != 0;
        Value = value;
        if (push) OnDigitalPush.ForEach(h => h.Start());
    }
}

public class AnalogInput
{
    public AnalogInput(uint index, SplusObject owner) { }

    public AnalogInput(uint index, uint arrayIndex, SplusObject owner) { }

    public ushort UshortValue { get; private set; }

    public void SetValue(ushort value) => UshortValue = value;
}

public class StringInput : CrestronString
{
    public readonly List<InputChangeHandlerWrapper> OnSerialChange = new();

    public StringInput(uint index, int maxLength, SplusObject owner) : base(CrestronStringEncoding.eEncodingASCII, maxLength, owner) { }

    public virtual void SetValue(string value)
    {
        UpdateValue(value);
        Changed();
    }

    protected void Changed() => OnSerialChange.ForEach(h => h.Start());
}

public class BufferInput : StringInput
{
    public BufferInput(uint index, int maxLength, SplusObject owner) : base(index, maxLength, owner) { }

    /// <summary>What arrives joins what the module has not taken out yet.</summary>
    public override void SetValue(string value)
    {
        Append(value);
        Changed();
    }
}

public abstract class NumericOutput
{
    readonly SplusObject owner;
    ushort value;

    protected NumericOutput(SplusObject owner)
    {
        this.owner = owner;
    }

    public ushort Value
    {
        get => value;
        set
        {
            this.value = value;
            owner.ReportOutput(this, value.ToString());
        }
    }
}

public class DigitalOutput : NumericOutput
{
    public DigitalOutput(uint index, SplusObject owner) : base(owner) { }
}

public class AnalogOutput : NumericOutput
{
    public AnalogOutput(uint index, SplusObject owner) : base(owner) { }
}

public class StringOutput
{
    readonly SplusObject owner;

    public StringOutput(uint index, SplusObject owner)
    {
        this.owner = owner;
    }

    public void UpdateValue(string value) => owner.ReportOutput(this, value);
}

/// <summary>A signal array; its elements count from 1.</summary>
public class InOutArray<T> : IEnumerable<T>
{
    readonly T[] items;

    public InOutArray(int size, SplusObject owner)
    {
        items = new T[size];
    }

    public T this[uint index]
    {
        get => items[index - 1];
        set => items[index - 1] = value;
    }

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
