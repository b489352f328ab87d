/*
 * A small always-on-top window lists scheduled events, each counting down to its next start or to
 * the end of the current run, and redraws every second. Each schedule is an anchor, a period and a
 * duration in Unix seconds. A one-second timer beeps when an alarmed event started since the
 * previous tick. Clicking a row toggles its alarm, and the window position and alarm flags are
 * kept in a key=value file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace D4BossHud
{
    internal class EventDef
    {
        public string Key;
        public string Name;
        public long Anchor;       // reference time the schedule is anchored to
        public long Period;       // time between occurrences
        public long Duration;
        public Color Accent;
        public bool Alarm;
        /// <summary>
        /// Floor division keeps times before Anchor correct. With Anchor 0, Period 3600 and now
        /// 5000, floor(1.38)=1, so the result is 7200; at exactly 3600 it returns 7200, so
        /// LastStart returns 3600.
        /// </summary>
        public long NextStart(long now) { return Anchor + ((long)Math.Floor((double)(now - Anchor) / Period) + 1) * Period; }
        public long LastStart(long now) { return NextStart(now) - Period; }
    }

    internal static class Settings
    {   // flat key=value file %AppData%\D4BossHud\settings.ini
        static readonly string Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "D4BossHud");
        static readonly string FilePath = Path.Combine(Dir, "settings.ini");
        static Dictionary<string, string> d = new Dictionary<string, string>();

        /// <summary>
        /// Lines without '=' or starting with it are skipped, a repeated key keeps its last value,
        /// and any read error leaves the dictionary as it is.
        /// </summary>
        public static void Load() { try { if (!File.Exists(FilePath)) { return; } foreach (string line in File.ReadAllLines(FilePath)) { int i = line.IndexOf('='); if (i > 0) { d[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim(); } } } catch { } }
        public static void Save() { try { Directory.CreateDirectory(Dir); List<string> lines = new List<string>(); foreach (KeyValuePair<string, string> kv in d) { lines.Add(kv.Key + "=" + kv.Value); } File.WriteAllLines(FilePath, lines.ToArray()); } catch { } }

        public static int GetInt(string k, int def) { string s; int v; return d.TryGetValue(k, out s) && int.TryParse(s, out v) ? v : def; }
        /// <summary>
        /// Flags are stored as 1 or 0, so any nonzero integer reads as true and a non-numeric value
        /// falls back to the default.
        /// </summary>
        public static bool GetBool(string k, bool def) { return GetInt(k, def ? 1 : 0) != 0; }
        public static void Set(string k, int v) { d[k] = v.ToString(); }
        public static void Set(string k, bool v) { d[k] = v ? "1" : "0"; }
    }

    internal class Hud : Form
    {
        /// <summary>
        /// Helltide leaves Anchor at 0, so its starts fall on whole UTC hours.
        /// </summary>
        readonly EventDef[] ev = { new EventDef { Key = "WorldBoss", Name = "World Boss", Anchor = 1765900800, Period = 12600, Duration = 900, Accent = Color.OrangeRed, Alarm = true }, new EventDef { Key = "Helltide", Name = "Helltide", Period = 3600, Duration = 3300, Accent = Color.Crimson } };
        long last = Now();
        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        /// <summary>
        /// The event is running while now is before its last start plus Duration, and then the end
        /// is counted down instead of the next start.
        /// </summary>
        internal static string Row(EventDef e, long now) { long end = e.LastStart(now) + e.Duration; return (e.Alarm ? "* " : "  ") + e.Name + (now < end ? " ends in " : " in ") + TimeSpan.FromSeconds(now < end ? end - now : e.NextStart(now) - now).ToString(@"h\:mm\:ss"); }
        /// <summary>
        /// True once for a start in (prev, now], even if ticks arrive late.
        /// </summary>
        internal static bool Ring(EventDef e, long prev, long now) { return e.Alarm && e.LastStart(now) > prev; }

        public Hud()
        {
            Text = "D4BossHud"; TopMost = true; BackColor = Color.Black; StartPosition = FormStartPosition.Manual; ClientSize = new Size(220, 20 * ev.Length);
            Location = new Point(Settings.GetInt("X", 100), Settings.GetInt("Y", 100));
            foreach (EventDef e in ev) { e.Alarm = Settings.GetBool(e.Key, e.Alarm); }
            Timer t = new Timer { Interval = 1000, Enabled = true };
            t.Tick += (s, a) => { long now = Now(); foreach (EventDef e in ev) { if (Ring(e, last, now)) { System.Media.SystemSounds.Beep.Play(); } } last = now; Invalidate(); };
            // Rows are 20 pixels high, matching OnPaint and ClientSize, so Y/20 picks the clicked
            // row.
            MouseClick += (s, a) => { int i = a.Y / 20; if (a.Button == MouseButtons.Left) { ev[i].Alarm = !ev[i].Alarm; Invalidate(); } };
            FormClosing += (s, a) => { Settings.Set("X", Left); Settings.Set("Y", Top); foreach (EventDef e in ev) { Settings.Set(e.Key, e.Alarm); } Settings.Save(); };
        }
        protected override void OnPaint(PaintEventArgs p) { long now = Now(); for (int i = 0; i < ev.Length; i++) { TextRenderer.DrawText(p.Graphics, Row(ev[i], now), Font, new Point(4, 20 * i + 4), ev[i].Accent); } }
        /// <summary>
        /// Settings must be loaded before the constructor reads position and alarms.
        /// </summary>
        [STAThread] static void Main() { Settings.Load(); Application.Run(new Hud()); }
    }
}
