namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
    /// <summary>
    /// A width and height in pixels that XmlSerializer writes as two elements; a rule parameter
    /// set that has none stores no visualisation.
    /// </summary>
    public class SizeAc
    {
        public int Width;
        public int Height;

        public SizeAc()
        {
        }

        public SizeAc(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
