namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    /// <summary>
    /// The material of a cut element: its name and, when taken from the model, its id and unique id.
    /// </summary>
    public class PelreLiaOpeningMaterial
    {
        public int Id;
        public string uId;
        public string Name;

        public PelreLiaOpeningMaterial()
        {
        }
    }
}
