using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader
{
    /// <summary>
    /// One line of a classification file (code, description, level, category id), with the
    /// entries of the deeper levels under it.
    /// </summary>
    public class UniformatEntry
    {
        public string Key;
        public string Note;
        public int Level;
        public string Category;
        public string Line;
        public UniformatEntry Parent;
        public List<UniformatEntry> Childs = new List<UniformatEntry>();

        public UniformatEntry(string key, string note, int level, string category, string line, UniformatEntry parent)
        {
            Key = key;
            Note = note;
            Level = level;
            Category = category;
            Line = line;
            Parent = parent;
        }
    }
}
