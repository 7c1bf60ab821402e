/*
 * Loads the records list lazily on first use and caches it in a static field for every later call,
 * so edits to the file are not seen after the first load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace jalnenia
{
    /// <summary>
    /// The career's records, read from Data/Records/Records.json; null for a name not listed.
    /// </summary>
    public static class RecordManager
    {
        private static List<Record> records;

        public static IReadOnlyList<Record> Records => Load();

        public static Record GetRecord(string name)
        {
            // Returns the first record whose name matches exactly, case included, or null.
            return Load().FirstOrDefault(r => r.Name == name);
        }

        private static List<Record> Load()
        {
            // A missing file caches an empty list, so the file is never looked for again.
            if (records == null)
            {
                // The path is resolved from the application's base directory, not the working
                // directory.
                string path = Path.Combine(AppContext.BaseDirectory, "Data", "Records", "Records.json");
                records = File.Exists(path)
                    ? JsonConvert.DeserializeObject<List<Record>>(File.ReadAllText(path))
                    : new List<Record>();
            }
            return records;
        }
    }
}
