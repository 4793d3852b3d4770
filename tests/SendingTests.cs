/*
 * Checks the send side of the module: how it registers its signals, how it builds frames, and in
 * what order they leave on TX$. Frames are "BOM2_" plus the command, the parameter, "!" for a
 * command or "?" for a query, and a CR. Each frame goes only after the reply to the one before, so
 * most tests answer frames in turn through Host.ExpectAnswered. That method replies "OK_" plus the
 * three characters after "BOM2_", for example "OK_101\r" to "BOM2_101_3?\r".
 */
using System.Collections;
using System.Reflection;
using UserModule_VELVIRIA;

namespace VelviriaTests;

public class SendingTests
{
    [Fact]
    public void Start_registers_every_signal_at_its_index()
    {
        var module = new Host().Module;
        var registered = new List<(uint, object)>();
        // Gathers the index and the signal of every entry in the six index lists the module filled
        // while it started.
        foreach (IDictionary list in new IDictionary[] { module.m_DigitalInputList, module.m_AnalogInputList, module.m_StringInputList, module.m_DigitalOutputList, module.m_AnalogOutputList, module.m_StringOutputList })
            foreach (DictionaryEntry entry in list) registered.Add(((uint)entry.Key, entry.Value));

        // Each signal member X__DOLLAR__ has its index in the constant X__DOLLAR____<kind>__;
        // an array's elements take the indices from there on.
        var fields = typeof(UserModuleClass_VELVIRIA).GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
        var expected = new List<(uint, object)>();
        foreach (var field in fields.Where(f => f.Name.EndsWith("__DOLLAR__")))
        {
            // The single constant whose name starts with the member's name and "__" holds the
            // first index.
            uint index = (uint)fields.Single(f => f.IsLiteral && f.Name.StartsWith(field.Name + "__")).GetRawConstantValue();
            object signal = field.GetValue(module);
            // A lone signal becomes a one-element list; for an array of eight starting at index
            // 10, the elements expect 10 to 17.
            var signals = signal as IEnumerable<object> ?? new[] { signal };
            expected.AddRange(signals.Select((s, i) => (index + (uint)i, s)));
        }

        // The counts are checked as well, so the registered lists hold no signal beyond those the
        // members name.
        Assert.Equal(expected.Count, registered.Count);
        Assert.All(expected, e => Assert.Contains(e, registered));
    }

    [Fact]
    public void Startup_procedure_sends_each_frame_after_the_reply_to_the_one_before()
    {
        var host = new Host();
        host.Set("CONNECTED$", 1);
        host.Push("STARTUPPROCEDURE$");

        Assert.Equal(Host.StartupFrames[0], host.NextFrame());
        Host.Quiet();
        // No second frame goes before the first has its reply.
        Assert.Single(host.Values("TX$"));
        host.Rx("OK_101\r");
        host.ExpectAnswered(Host.StartupFrames[1..]);
    }

    [Fact]
    public void Startup_procedure_sends_nothing_while_disconnected()
    {
        var host = new Host();
        host.Push("STARTUPPROCEDURE$");
        Host.Quiet();
        Assert.Empty(host.Values("TX$"));
    }

    [Fact]
    public void Send_query_ends_the_frame_in_a_question_mark()
    {
        var host = new Host();
        host.Send("002", "", query: true);
        Assert.Equal("BOM2_002?\r", host.NextFrame());
    }

    [Fact]
    public void Send_command_joins_command_and_parameter_and_ends_in_an_exclamation_mark()
    {
        var host = new Host();
        // "801" and "_1" join as "801_1", and "!" marks a command.
        host.Send("801", "_1");
        Assert.Equal("BOM2_801_1!\r", host.NextFrame());
    }

    [Fact]
    public void A_frame_asked_for_during_a_drain_goes_out_after_the_drain_frames()
    {
        var host = new Host();
        // The 300 command is sent as three frames: temperature and depth, volumes, then 300.
        host.Send("300", "");
        Assert.Equal("BOM2_001_00000000!\r", host.NextFrame());
        // This 801 command is asked for while the first frame is still unanswered, so it queues
        // behind the two remaining drain frames.
        host.Send("801", "_1");
        Host.Quiet();
        host.Rx("OK_001\r");
        host.ExpectAnswered("BOM2_002_000000000000000000000000!\r", "BOM2_300!\r", "BOM2_801_1!\r");
    }

    [Fact]
    public void A_frame_cut_off_by_the_full_queue_is_dropped_and_later_frames_still_go()
    {
        var host = new Host();
        host.Send("300", "");
        // With no reply the queue fills up; the fifth fill's frames pass its 255 characters.
        for (int i = 0; i < 4; i++)
        {
            Host.Quiet();
            // FRAME_COMMAND$ still holds "300" and FRAME_PARAMETER$ "", so each push queues the
            // same three frames again.
            host.Push("SEND_COMMAND$");
        }
        Host.Quiet();
        // Only four fills' frames come out; the fifth fill is lost.
        for (int i = 0; i < 4; i++)
            host.ExpectAnswered("BOM2_001_00000000!\r", "BOM2_002_000000000000000000000000!\r", "BOM2_300!\r");

        // A new query after the lost fill still goes out.
        host.Send("002", "", query: true);
        Assert.Equal("BOM2_002?\r", host.NextFrame());
    }

    [Fact]
    public void Fill_bath_sends_temperature_and_depth_then_volumes_then_300()
    {
        var host = new Host();
        host.Dispensers(38, 120, 10, 20, 30, 40, 50, 60, 70, 80);
        host.Send("300", "");
        // Temperature takes two digits and depth three (38 and 120 give "38120", then "000"); each
        // volume takes three zero-padded digits, so 10 becomes "010".
        host.ExpectAnswered("BOM2_001_38120000!\r", "BOM2_002_010020030040050060070080!\r", "BOM2_300!\r");
    }

    [Fact]
    public void Run_preset_empties_the_bath_then_sends_the_preset_and_fills_on_its_reply()
    {
        var host = new Host();
        host.Send("305", "_3");
        // Run preset first sends 302 and holds the preset until the bath is empty.
        Assert.Equal("BOM2_302!\r", host.NextFrame());
        host.Rx("OK_302\r");
        // Bath state 5 does not release the preset; state 6 (second status reply below) does.
        host.Rx(Host.Status(bath: '5'));
        Host.Quiet();
        Assert.Single(host.Values("TX$"));

        host.Rx(Host.Status(bath: '6'));
        Assert.Equal("BOM2_305_3!\r", host.NextFrame());
        host.Rx("OK_305\r");
        // The reply to the preset frame leads to a 300 frame.
        Assert.Equal("BOM2_300!\r", host.NextFrame());
    }

    [Fact]
    public void Run_preset_asked_for_during_a_drain_holds_the_queue_only_once_its_302_frame_is_out()
    {
        var host = new Host();
        host.Set("CONNECTED$", 1);
        host.Push("STARTUPPROCEDURE$");
        Assert.Equal(Host.StartupFrames[0], host.NextFrame());
        // Asked for while the startup frames are still queued, the 302 frame goes only after all
        // twelve startup frames are answered.
        host.Send("305", "_3");
        Host.Quiet();
        host.Rx("OK_101\r");
        host.ExpectAnswered(Host.StartupFrames[1..]);
        Assert.Equal("BOM2_302!\r", host.NextFrame());
    }

    [Fact]
    public void Run_preset_on_an_empty_bath_sends_the_preset_at_once()
    {
        var host = new Host();
        // With bath state 6 already reported, no 302 frame goes first.
        host.Rx(Host.Status(bath: '6'));
        host.WaitFor("BATHOMATIC_STATUS$", 1);
        host.Send("305", "_3");
        Assert.Equal("BOM2_305_3!\r", host.NextFrame());
    }

    [Fact]
    public void Save_preset_sends_the_command_then_the_preset_and_its_reply_pulses_PRESETSAVED_for_2_s()
    {
        var host = new Host();
        host.Dispensers(38, 120, 1, 2, 3, 4, 5, 6, 7, 8);
        host.Send("800_34563", "_3");
        // The save command is sent as given, then a preset frame for preset 3 whose name field is
        // 28 characters of code 1, followed by "38", "120" and the eight volumes, each three
        // digits.
        host.ExpectAnswered("BOM2_800_34563!\r", "BOM2_101_3" + new string('\u0001', 28) + "38120" + "001002003004005006007008!\r");

        host.WaitFor("PRESETSAVED$", 2);
        var pulse = host.Changes("PRESETSAVED$");
        Assert.Equal(new[] { "1", "0" }, pulse.Select(c => c.Value));
        // The pulse lasts about 2 s.
        Assert.InRange((pulse[1].At - pulse[0].At).TotalSeconds, 1.95, 3);
    }
}
