/*
 * Checks what the module makes of the bytes the bath controller sends on RX$: each test builds a
 * fresh Host, feeds it reply frames and reads back the values the module gave its outputs. Replies
 * are "OK_" plus a three-digit code, optional fields and a CR. Some tests also drive the send
 * side, so that a reply, a missing reply or a broken reply can be checked against the frames that
 * go out on TX$. Timing is checked through the times Host records with each output value.
 */
namespace VelviriaTests;

public class ReceivingTests
{
    /// <summary>A preset reply: number, name padded with NUL to 28, temp, depth 120, volumes 1 to 8.</summary>
    static string Preset(char number, string name, string temp) =>
        "OK_101_" + number + name.PadRight(28, '\0') + temp + "120" + "001002003004005006007008\r";

    /// <summary>
    /// Only the latest value counts, since an output may be given several values; null when it was
    /// never given one, so a missing output fails the comparison.
    /// </summary>
    static string Last(Host host, string output) => host.Values(output).LastOrDefault();

    [Fact]
    public void Status_reply_sets_every_status_output()
    {
        var host = new Host();
        // Host.Status() with its defaults is "OK_001_370603142032138120\r".
        host.Rx(Host.Status());
        // The check below assumes every other status output has its value by the time
        // DESIRED_DEPTH$ has one.
        host.WaitFor("DESIRED_DEPTH$", 1);

        // The analog output carries the level as a number (60), while the string output keeps the
        // three digits as sent (060); bath state 3 reads as "Filling".
        var expected = new Dictionary<string, string>
        {
            ["CURRENT_TEMP_ANALOG$"] = "37", ["CURRENT_TEMP_STR$"] = "37",
            ["CURRENT_WATER_LEVEL_ANALOG$"] = "60", ["CURRENT_WATER_LEVEL_STR$"] = "060",
            ["BATH_DEPTH_ANIMATION_VALUE$"] = "3", ["BATHOMATIC_STATUS$"] = "3", ["BATHOMATIC_TEXT_STATUS$"] = "Filling",
            ["SHOWER_STATUS$"] = "1", ["SHOWER_TEMP$"] = "42", ["SHOWER_FLOW$"] = "0", ["ACTIVE_PRESET_NR$"] = "3",
            ["PLUG_CLOSED$"] = "1", ["PRESENCE_DETECTED$"] = "1", ["DESIRED_TEMP$"] = "38", ["DESIRED_DEPTH$"] = "120",
        };
        Assert.Equal(expected, expected.ToDictionary(e => e.Key, e => Last(host, e.Key)));
    }

    [Fact]
    public void Status_replies_to_001_and_801_step_the_depth_animation_at_its_edges_and_plug_1_is_open()
    {
        var host = new Host();
        // Pairs on each side of a step: 0 gives 0, 1 to 25 give 1, 26 to 50 give 2, 51 to 75 give
        // 3, 76 to 99 give 4 and 100 gives 5.
        string[] levels = { "000", "001", "025", "026", "050", "051", "075", "076", "099", "100" };
        // All ten replies arrive in one RX$ value, so the module has to split them at each CR; the
        // odd ones carry code 801 in place of 001 and must be read the same way.
        host.Rx(string.Concat(levels.Select((level, i) =>
            Host.Status(level: level, plug: '1').Replace("OK_001_", i % 2 == 0 ? "OK_001_" : "OK_801_"))));

        Assert.Equal(new[] { "0", "1", "1", "2", "2", "3", "3", "4", "4", "5" }, host.WaitFor("BATH_DEPTH_ANIMATION_VALUE$", 10));
        // Plug '1' in the reply is read as open, so PLUG_CLOSED$ is 0 every time.
        Assert.All(host.Values("PLUG_CLOSED$"), value => Assert.Equal("0", value));
    }

    [Fact]
    public void Dispenser_volume_reply_sets_each_volume()
    {
        var host = new Host();
        // Eight volumes of three digits each: 001, 020, 300, 004, 050, 600, 007, 080, given as
        // plain numbers without their leading zeros.
        host.Rx("OK_002_001020300004050600007080\r");
        host.WaitFor("VOLUME_DISPENSER$[8]", 1);
        Assert.Equal(new[] { "1", "20", "300", "4", "50", "600", "7", "80" },
            Enumerable.Range(1, 8).Select(i => Last(host, $"VOLUME_DISPENSER$[{i}]")));
    }

    [Fact]
    public void Dispenser_name_reply_sets_each_name()
    {
        var host = new Host();
        // Each name fills eight characters; the trailing spaces stay in the output values.
        string[] names = { "Lavender", "Rose    ", "Mint    ", "Salt    ", "Citrus  ", "Pine    ", "Milk    ", "Honey   " };
        host.Rx("OK_003_" + string.Concat(names) + "\r");
        host.WaitFor("NAME_DISPENSER$[8]", 1);
        Assert.Equal(names, Enumerable.Range(1, 8).Select(i => Last(host, $"NAME_DISPENSER$[{i}]")));
    }

    [Fact]
    public void Preset_reply_sets_its_name_cut_at_the_first_NUL_and_the_preset_values()
    {
        var host = new Host();
        // Preset('4', "Relax", "38") is "OK_101_4", then "Relax" and 23 NULs, then "38", "120" and
        // the eight volumes 001 to 008, then a CR.
        host.Rx(Preset('4', "Relax", "38"));
        host.WaitFor("PRESET_VOLUME_DISPENSER$[8]", 1);

        Assert.Equal("Relax", Last(host, "PRESET_NAME$[4]"));
        Assert.Equal("38", Last(host, "PRESET_DESIRED_TEMP$"));
        Assert.Equal("120", Last(host, "PRESET_DESIRED_DEPTH$"));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8" },
            Enumerable.Range(1, 8).Select(i => Last(host, $"PRESET_VOLUME_DISPENSER$[{i}]")));
    }

    [Fact]
    public void During_startup_only_preset_1_sets_the_preset_values_and_its_reply_ends_startup_mode()
    {
        var host = new Host();
        // Without CONNECTED$ the startup procedure sends nothing.
        host.Set("CONNECTED$", 1);
        host.Push("STARTUPPROCEDURE$");

        Assert.Equal(Host.StartupFrames[0], host.NextFrame());
        // A preset reply during startup gives only the name; PRESET_DESIRED_TEMP$ stays untouched.
        host.Rx(Preset('2', "Relax", "36"));
        Assert.Equal("Relax", host.WaitFor("PRESET_NAME$[2]", 1).Last());
        Assert.Equal(Host.StartupFrames[1], host.NextFrame());
        Assert.Empty(host.Values("PRESET_DESIRED_TEMP$"));

        // Preset 1's reply gives the preset values and ends startup mode, even though it answers
        // the frame asking for preset 3.
        host.Rx(Preset('1', "Warm", "40"));
        Assert.Equal(new[] { "40" }, host.WaitFor("PRESET_DESIRED_TEMP$", 1));
        Assert.Equal(Host.StartupFrames[2], host.NextFrame());
        // After startup mode has ended, a preset 2 reply sets the preset values too, so temp 36
        // follows 40.
        host.Rx(Preset('2', "Relax", "36"));
        Assert.Equal(new[] { "40", "36" }, host.WaitFor("PRESET_DESIRED_TEMP$", 2));

        host.ExpectAnswered(Host.StartupFrames[3..]);
    }

    [Fact]
    public void Active_preset_reply_sets_the_active_preset()
    {
        var host = new Host();
        host.Rx("OK_004_5\r");
        Assert.Equal(new[] { "5" }, host.WaitFor("ACTIVE_PRESET_NR$", 1));
    }

    [Fact]
    public void Paused_reply_sets_bath_state_2_and_its_text()
    {
        var host = new Host();
        host.Rx("OK_301\r");
        host.WaitFor("BATHOMATIC_TEXT_STATUS$", 1);
        Assert.Equal("2", Last(host, "BATHOMATIC_STATUS$"));
        Assert.Equal("Paused", Last(host, "BATHOMATIC_TEXT_STATUS$"));
    }

    [Fact]
    public void Keep_alive_asks_for_status_and_the_status_reply_that_follows_is_not_parsed()
    {
        var host = new Host();
        // A keep-alive reply is answered with a status query.
        host.Rx("OK_998\r");
        Assert.Equal("BOM2_001?\r", host.NextFrame());
        Host.Quiet();
        // This status reply answers the keep-alive's query, so its values are not put on the
        // outputs; the later OK_004 reply is still read.
        host.Rx(Host.Status());
        host.Rx("OK_004_5\r");

        Assert.Equal(new[] { "5" }, host.WaitFor("ACTIVE_PRESET_NR$", 1));
        Assert.Empty(host.Values("CURRENT_TEMP_ANALOG$"));
    }

    [Fact]
    public void A_second_keep_alive_and_other_OK_9_replies_are_dropped_with_the_rest_of_the_buffer()
    {
        var host = new Host();
        host.Rx("OK_998\r");
        Assert.Equal("BOM2_001?\r", host.NextFrame());
        Host.Quiet();
        // A keep-alive that comes while the first one's status reply is still awaited sends no
        // second query.
        host.Rx("OK_998\r");
        Host.Quiet();
        // OK_999 throws away the rest of this RX$ value, so OK_004_6 is never read; only 7 from
        // the next value reaches ACTIVE_PRESET_NR$.
        host.Rx("OK_999\rOK_004_6\r");
        Host.Quiet();
        host.Rx("OK_004_7\r");

        Assert.Equal(new[] { "7" }, host.WaitFor("ACTIVE_PRESET_NR$", 1));
        Assert.Single(host.Values("TX$"));
    }

    [Fact]
    public void A_frame_without_reply_pulses_RECONNECT_twice_while_disconnected_and_the_banner_resends_it()
    {
        var host = new Host();
        // CONNECTED$ is never set here, and the query gets no reply.
        host.Send("002", "", query: true);
        Assert.Equal("BOM2_002?\r", host.NextFrame());

        host.WaitFor("RECONNECT$", 4);
        var pulses = host.Changes("RECONNECT$");
        Assert.Equal(new[] { "1", "0", "1", "0" }, pulses.Select(c => c.Value));
        // Each pulse lasts about 0.5 s, and the second starts about 2 s after the first.
        Assert.InRange((pulses[1].At - pulses[0].At).TotalSeconds, 0.45, 1.2);
        Assert.InRange((pulses[2].At - pulses[0].At).TotalSeconds, 1.95, 3);
        Assert.Contains("Try reconnect", host.Traces());

        // The controller's banner on RX$ makes the module send the unanswered frame again.
        host.Rx("BATHOMATIC2");
        Assert.Equal("BOM2_002?\r", host.NextFrame());
    }

    [Fact]
    public void While_connected_RECONNECT_pulses_once_and_a_banner_before_the_timeout_resends_nothing()
    {
        var host = new Host();
        host.Set("CONNECTED$", 1);
        host.Send("002", "", query: true);
        Assert.Equal("BOM2_002?\r", host.NextFrame());
        host.Rx("BATHOMATIC2");

        Assert.Equal(new[] { "1", "0" }, host.WaitFor("RECONNECT$", 2));
        // While connected there is one pulse only: no third value comes within 2 s, and the banner
        // leads to no second frame.
        Assert.False(Host.Until(() => host.Values("RECONNECT$").Count > 2, 2000));
        Assert.Single(host.Values("TX$"));
    }

    [Fact]
    public void A_reply_without_CR_is_cleared_after_2_s_and_the_next_frame_of_the_drain_goes()
    {
        var host = new Host();
        // With all new-bath inputs at 0, command 300 first sends the temperature-and-depth frame,
        // then the volumes frame, then the 300 frame.
        host.Send("300", "");
        Assert.Equal("BOM2_001_00000000!\r", host.NextFrame());
        // A reply with no CR stays in the buffer until it is cleared after 2 s; then the next
        // frame goes without a reply.
        host.Rx("OK_00");

        Assert.Equal("BOM2_002_000000000000000000000000!\r", host.NextFrame());
        Assert.Contains(host.Traces(), line => line.Contains("Buffer cleared"));
        host.Rx("OK_002\r");
        Assert.Equal("BOM2_300!\r", host.NextFrame());
    }

    [Fact]
    public void Stray_bytes_are_dropped_and_a_reply_begun_with_O_waits_for_its_rest()
    {
        var host = new Host();
        // A control character and a letter: neither can begin an "OK_" reply.
        host.Rx("\u0005x");
        // Dropped at once, not by the 2 s clear of a reply without CR.
        Assert.True(Host.Until(() => host.Signal("RX$").ToString() == "", 1000));
        // "OK_00" without a CR stays and is completed by "4_5\r", which comes in a later RX$
        // value.
        host.Rx("OK_00");
        Host.Quiet();
        host.Rx("4_5\r");
        Assert.Equal(new[] { "5" }, host.WaitFor("ACTIVE_PRESET_NR$", 1));
    }

    [Fact]
    public void A_reply_not_starting_OK_is_not_parsed_and_the_next_frame_of_the_drain_goes()
    {
        var host = new Host();
        host.Send("300", "");
        Assert.Equal("BOM2_001_00000000!\r", host.NextFrame());
        // The unread ER_ reply still counts as the answer, so the next queued frame goes.
        host.Rx("ER_004_5\r");

        Assert.Equal("BOM2_002_000000000000000000000000!\r", host.NextFrame());
        Assert.Empty(host.Values("ACTIVE_PRESET_NR$"));
        host.Rx("OK_002\r");
    }
}
