/*
 * Groups the three text note types, for header, body and footer rows, used when drawing a data
 * table, so they travel as one object.
 */
#region Namespaces
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    class TableTextTypes
    {
        public TextNoteType  headerType;
        public TextNoteType  textType;
        public TextNoteType  footerType;

        public TableTextTypes(TextNoteType headerType, TextNoteType textType, TextNoteType footerType)
        {
            this.headerType = headerType;
            this.textType = textType;
            this.footerType = footerType;
        }
    
    }
}
