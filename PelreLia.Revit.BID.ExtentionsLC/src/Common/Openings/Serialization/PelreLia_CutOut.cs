/*
 * A plain data record for one cut-out: a string UID, an integer Id and its element pair, plus
 * fields for whether and how it changed during the session.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class PelreLia_CutOut
    {
        public string UID;
        public int Id;
        public PelreLiaElementPair ElementPair;

        public bool changedInSession;
        public ElementChangeType changeType = ElementChangeType.None;

        /// <summary>
        /// The parameterless constructor leaves every field at its default, with changeType None.
        /// </summary>
        public PelreLia_CutOut()
        {

        }

        public PelreLia_CutOut(string uid,
            int id,
            PelreLiaElementPair elementPair)
        {
            this.UID = uid;
            this.Id = id;
            this.ElementPair = elementPair;
        }
    }
}
