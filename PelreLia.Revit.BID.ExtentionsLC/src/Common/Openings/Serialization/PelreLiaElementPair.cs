namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    /// <summary>
    /// A main (host) element and the linked element that cuts it, with the pseudo id that names
    /// the pair across exports.
    /// </summary>
    public class PelreLiaElementPair
    {
        public PelreLiaCutElement Main;
        public PelreLiaCutElement Linked;
        public string PseudoUID;

        /// <summary>
        /// Public parameterless constructor for XML serialization.
        /// </summary>
        public PelreLiaElementPair()
        {
        }

        public PelreLiaElementPair(PelreLiaCutElement main, PelreLiaCutElement linked, string pseudoUID)
        {
            Main = main;
            Linked = linked;
            PseudoUID = pseudoUID;
        }
    }
}
