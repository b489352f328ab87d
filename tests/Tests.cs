/*
 * Unit tests pin down schedule arithmetic, settings-file parsing and saving, HUD row text and
 * alarm triggering.
 */
using System;
using System.IO;
using D4BossHud;
using Xunit;

public class Tests
{
    /// <summary>
    /// With anchor 100 and period 30, starts fall on 70, 100, …, 190, 220; NextStart is strictly
    /// after the time, LastStart includes it.
    /// </summary>
    [Fact] public void Schedule() { EventDef e = new EventDef { Anchor = 100, Period = 30 }; Assert.Equal(190, e.NextStart(160)); Assert.Equal(220, e.NextStart(190)); Assert.Equal(190, e.LastStart(190)); Assert.Equal(70, e.NextStart(50)); }

    [Fact] public void SettingsFile()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", "/tmp"); // Mono's %AppData%
        string f = "/tmp/D4BossHud/settings.ini"; Directory.CreateDirectory("/tmp/D4BossHud");
        // The last duplicate wins, a keyless line is dropped, and text after the first '=' stays
        // in the value.
        File.WriteAllLines(f, new[] { "a=1=2", "=5", "b=1", "b=7", "c=x" });
        Settings.Load(); Assert.Equal(7, Settings.GetInt("b", 0)); Assert.True(Settings.GetBool("b", false)); Assert.Equal(3, Settings.GetInt("c", 3)); Assert.True(Settings.GetBool("m", true));
        // Loading after Save discards the unsaved 5.
        Settings.Set("n", 4); Settings.Save(); Settings.Set("n", 5); Settings.Load();
        Assert.Equal(4, Settings.GetInt("n", 0)); Assert.Equal(new[] { "a=1=2", "b=7", "c=x", "n=4" }, File.ReadAllLines(f));
    }

    /// <summary>
    /// At 3700 the event began at 3600 and ends at 6900, 3200 s away.
    /// </summary>
    [Fact] public void Rows() { EventDef e = new EventDef { Name = "Helltide", Period = 3600, Duration = 3300 }; Assert.Equal("  Helltide in 0:01:40", Hud.Row(e, 3500)); e.Alarm = true; Assert.Equal("* Helltide ends in 0:53:20", Hud.Row(e, 3700)); }

    /// <summary>
    /// Rings only when a start lies after the first time and at or before the second.
    /// </summary>
    [Fact] public void Alarm() { EventDef e = new EventDef { Anchor = 100, Period = 30, Alarm = true }; Assert.True(Hud.Ring(e, 99, 100)); Assert.False(Hud.Ring(e, 100, 101)); e.Alarm = false; Assert.False(Hud.Ring(e, 99, 100)); }
}
