/*
 * Holds an integer SK value that starts at zero, together with a list of integer fixture ids that
 * starts empty.
 */
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.SystemElementsWalker
{
    public class PipeFixtureInformation
    {
        public int SK;
        public List<int> FixturIdList;
        
        public PipeFixtureInformation()
        {
            this.SK = 0;
            this.FixturIdList = new List<int>();
        }
    }

}
