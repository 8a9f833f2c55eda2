namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader.Forms
{
    /// <summary>
    /// Kind of a classification entry: a main class, a subclass or a synonym of a subclass.
    /// </summary>
    public enum Definition
    {
        CLASS,
        SUBCLASS,
        SYNONIM
    }
}
