using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    /// <summary>
    /// All cut-out records of a project, as read from its project information.
    /// </summary>
    public class PelreLia_CutOuts
    {
        public List<PelreLia_CutOut> CutOuts = new List<PelreLia_CutOut>();

        public PelreLia_CutOuts()
        {
        }
    }
}
