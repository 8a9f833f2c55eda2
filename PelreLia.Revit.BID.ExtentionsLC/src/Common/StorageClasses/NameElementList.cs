namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;



    #region Class:  NameElementList

    /// <summary>
    /// A simple data storage object holding
    /// a name with an element list attached.
    /// </summary>
    public class NameElementList
    {
        /// <summary>
        /// Gets/sets the Name property.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets/sets the Element list.
        /// </summary>
        public List<Element> Elements { get; set; }

        /// <summary>
        /// Empty Constructor.
        /// </summary>
        public NameElementList()
        {
        }
        /// <summary>
        /// Set Constructor.
        /// </summary>
        public NameElementList(string name, List<Element> elements)
        {
            // Keeps the given list itself, not a copy, so later changes to it show here. The empty
            // constructor leaves both properties null.
            Name = name;
            Elements = elements;
        }
    }

    #endregion // Class NameElementList

}
