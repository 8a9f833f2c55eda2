/*
 * Declares two nested enumerations: a three-way system kind (ducts, pipes or other) and a
 * connector flow direction that includes NONE.
 */
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class SystemTypeEnumeration
    {
        public enum SystemType { Ducts, Pipes, Other }
        public enum ConnectorFlowDirection { IN, OUT, NONE }
    }
}
