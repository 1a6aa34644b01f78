/*
 * Records named timestamps in a shared static list. Start clears the list and adds a Start entry,
 * Measure appends further entries, and ToResults prints one tab-separated line per entry with the
 * milliseconds elapsed since the first entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Nordaria.Core.Common {
    public class Profiler {
        public static List<KeyValuePair<string, DateTime>> Entries { get; private set; } = new List<KeyValuePair<string, DateTime>>();
        public static List<double> Durations = new List<double>();

        public static void Start() {
            Entries.Clear();
            Measure("Start");
        }

        public static void Measure(string text) {
            Entries.Add(new KeyValuePair<string, DateTime>(text, DateTime.Now));
        }

        public static string ToResults() {
            if (Entries.Count == 0) {
                return string.Empty;
            }

            StringBuilder bld = new StringBuilder();
            // Offsets are measured from Entries[0], so without Start they count from the first
            // Measure after the last clear.
            Entries.ForEach(e => bld.Append(e.Key).Append('\t').Append((e.Value - Entries[0].Value).TotalMilliseconds.ToString()).Append("\r\n"));

            return bld.ToString();
        }
    }
}
