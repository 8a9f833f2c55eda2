/*
 * Holds one node of a classification tree: its identifiers, text and kind, linked upward through
 * Parent and downward through Childs.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader
{
    /// <summary>
    /// One entry of the CCS space-function classification, with the entries under it.
    /// </summary>
    public class CCSSEntry
    {
        public string GUID;
        public string ID;
        public string Code;
        public string Description;
        /// <summary>
        /// The constructor does not set this, so it stays null until a caller assigns it.
        /// </summary>
        public string IFDGUID;
        public Definition Definition;
        public CCSSEntry Parent;
        /// <summary>
        /// The constructor leaves this null, so a caller must assign a list before adding children.
        /// </summary>
        public List<CCSSEntry> Childs;

        public CCSSEntry(string guid, string id, string code, string description, Definition definition, CCSSEntry parent)
        {
            GUID = guid;
            ID = id;
            Code = code;
            Description = description;
            Definition = definition;
            Parent = parent;
        }
    }
}
