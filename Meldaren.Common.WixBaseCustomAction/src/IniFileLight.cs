using System;
using System.Collections.Generic;
using System.IO;

namespace Meldaren.Common.WixBaseCustomAction
{
    /// <summary>
    /// Reads an installer .ini file into Sections[section][key]. Section and key names match in any
    /// casing, as with the Windows ini functions; values are trimmed. Lines starting with ';' or '#'
    /// are comments, and lines before the first [section] or without '=' are skipped. A key given
    /// twice keeps its last value. Asking Sections for a missing section throws
    /// KeyNotFoundException.
    /// </summary>
    public class IniFileLight
    {
        public IniFileLight(string filePath)
        {
            Sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(filePath))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!Sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        Sections.Add(name, section);
                    }
                    continue;
                }

                int equals = line.IndexOf('=');
                if (section != null && equals > 0)
                {
                    section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public Dictionary<string, Dictionary<string, string>> Sections { get; private set; }
    }
}
