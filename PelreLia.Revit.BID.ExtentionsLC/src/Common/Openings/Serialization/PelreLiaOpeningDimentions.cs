namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    /// <summary>
    /// The two sizes of an opening's section and its thickness.
    /// </summary>
    public class PelreLiaOpeningDimentions
    {
        public double Dim1;
        public double Dim2;
        public double Thickness;

        public PelreLiaOpeningDimentions()
        {
        }
    }
}
