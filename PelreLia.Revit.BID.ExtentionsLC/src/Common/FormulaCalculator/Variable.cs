/*
 * Declares an empty public class whose only member is a parameterless constructor that does
 * nothing.
 */
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormulaCalculator
{
    public class Variable
    {
        public Variable()
        { }
    }
}
