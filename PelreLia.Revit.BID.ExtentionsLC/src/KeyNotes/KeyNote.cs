/*
 * Pairs a key with its note text and a link to a parent note, so notes form a tree that can be
 * walked upward.
 */
using System;
using System.Xml.Serialization;

namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    public class KeyNote
    {
        public String Key;
        public String Note;
        public KeyNote Parent;
        public KeyNote(string key, string note, KeyNote parent)
        {
            Key = key;
            Note = note;
            Parent = parent;
        }

    }
}
