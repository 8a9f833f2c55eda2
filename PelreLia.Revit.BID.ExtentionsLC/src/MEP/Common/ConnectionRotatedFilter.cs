/*
 * Selection filter for picking elements in the Revit UI. Every MEP curve passes, and any other
 * element passes only when it carries the connection-rotated parameter stored as a double of angle
 * type. References are never accepted, so only whole elements can be picked. If the check throws,
 * the exception is logged and the element is rejected.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;

using WinForms = System.Windows.Forms;
using WF = System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Common
{
    public class ConnectionRotatedFilter :  Autodesk.Revit.UI.Selection.ISelectionFilter
    {
        protected Autodesk.Revit.DB.BuiltInCategory[] _allowedCategories;
        protected bool _checkIfElementIsInstance = false;

        public ConnectionRotatedFilter()
        {
        }

        public virtual bool AllowElement(Element element)
        {
            try
            {
                if (element is MEPCurve)
                    return true;

                bool isType = false;

                Parameter lengthParamType = ElementInfoCS.GetParameter_InstanceOrType(element, HangersManager.ConnectionRotated_ParameterName, ref isType);

                // All three conditions must hold, so a parameter with the same name that holds
                // text or a length is rejected.
                if (lengthParamType != null && lengthParamType.StorageType == StorageType.Double && lengthParamType.Definition.ParameterType == ParameterType.Angle)
                {
                    return true;
                }
            }
            catch (Exception exept)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" AllowElement(Element element)  ",exept);
            }

            return false;
 
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }

    }
}
