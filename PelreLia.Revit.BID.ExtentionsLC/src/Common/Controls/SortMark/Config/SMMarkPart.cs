/*
 * Holds the settings for one part of a sort mark: a parameter, a spacing count, a prefix, a
 * suffix, a letters flag and a starting number. The class is serializable so that a configuration
 * can be stored and restored.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    using System;

    [Serializable]
    public class SMMarkPart
    {
        public SMParameter Parameter;
        public int Spaces;
        public string Prefix;
        public string Suffix;
        public bool Letters;
        /// <summary>
        /// Defaults to 1. Only the six-argument constructor sets another value; the parameterless
        /// constructor keeps this default.
        /// </summary>
        public int StartNr = 1;

        public SMMarkPart()
        {
        }

        public SMMarkPart(SMParameter parameter, int spaces, int startNr, string prefix, string suffix, bool letters)
        {
            this.Parameter = parameter;
            this.Spaces = spaces;
            this.Prefix = prefix;
            this.StartNr = startNr;
            this.Suffix = suffix;
            this.Letters = letters;
        }
    }
}
