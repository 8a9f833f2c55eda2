/*
 * Finds the Revit element behind a grid row, first from the hidden element cell and, failing that,
 * by the integer in its "Id" cell.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public static class Utils
    {
        /// <summary>
        /// Prefers the element object stored in the hidden "ZALTEZAElementHid" cell, either an Element
        /// or an ElementInfoCS wrapper.
        /// </summary>
        public static Element GetElementFromDataGridRow(DataGridView dg, DataGridViewRow row,Document doc)
        {
            Element element = null;
            try
            {
                // A missing column or a value of another type leaves element null, and the method
                // falls through to the id lookup.
                object obj = row.Cells["ZALTEZAElementHid"].Value;
                if(obj is Element)
                {
                    element = obj as Element;
                }
                else
                {
                    if (obj is ElementInfoCS)
                    {
                        element = (obj as ElementInfoCS).Element;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (element == null)
            {
                try
                {
                    // The Id cell must hold a boxed int; anything else throws and is swallowed, so
                    // the method returns null when both routes fail.
                    ElementId id = new ElementId((int)row.Cells["Id"].Value);
                    element = ElementInfoCS.GetElement(doc, id);
                }
                catch (Exception)
                {
                }
            }
            return element;
        }
    }
}
