namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    using Autodesk.Revit.DB;

    /// <summary>
    /// What is needed to insert a pipe or duct in place of another element: its category, its
    /// cross-section shape and sizes (internal units; for round shapes Dimention0 is the
    /// diameter) and the two end points of its axis.
    /// </summary>
    public class InsertElementData
    {
        public BuiltInCategory Category;

        public Shape Shape;

        public double Dimention0;

        public double Dimention1;

        public PointsPair LocationPoints;
    }
}
