/*
 * Holds a name, separator and suffix as three settable strings; the parameterless constructor
 * leaves all three null until they are assigned.
 */
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    public class NewTypeNaming
    {
        #region - Properties -

        private string _name;
        private string _separator;
        private string _suffix;
        public NewTypeNaming()
        {

        }
        /// <summary>
        /// Stores the values exactly as given, so null or empty parts pass through unchecked.
        /// </summary>
        public NewTypeNaming(string name, string separator, string suffix)
        {
            _name = name;
            _separator = separator;
            _suffix = suffix;
        }
        public string Name { get => _name; set => _name = value; }
        public string Separator { get => _separator; set => _separator = value; }
        public string Suffix { get => _suffix; set => _suffix = value; }
        #endregion

    }
}
