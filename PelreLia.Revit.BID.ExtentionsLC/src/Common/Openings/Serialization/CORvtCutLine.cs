namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    /// <summary>
    /// A straight line between two points, as stored for a cut element's location and edges.
    /// </summary>
    public class CORvtCutLine
    {
        public double X0;
        public double Y0;
        public double Z0;
        public double X1;
        public double Y1;
        public double Z1;

        public CORvtCutLine()
        {
        }
    }
}
