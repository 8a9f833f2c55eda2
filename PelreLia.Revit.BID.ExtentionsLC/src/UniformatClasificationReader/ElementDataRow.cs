namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader
{
    /// <summary>
    /// A classification table row chosen for an element.
    /// </summary>
    public class ElementDataRow
    {
        public Autodesk.Revit.DB.Element element;
        public System.Data.DataRow dataRow;
    }
}
