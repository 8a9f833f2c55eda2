using System;
using System.IO;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Reads values from an INI file ("[Section]" lines followed by "Key=Value" lines).
    /// </summary>
    public class IniReader
    {
        private readonly string _fileName;

        public IniReader(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// The value of the key in the section (both matched without regard to case), or the
        /// default when the file, the section or the key is missing.
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            if (!File.Exists(_fileName))
            {
                return defaultValue;
            }
            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(_fileName))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int separator = line.IndexOf('=');
                if (inSection && separator > 0 && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separator + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
}
