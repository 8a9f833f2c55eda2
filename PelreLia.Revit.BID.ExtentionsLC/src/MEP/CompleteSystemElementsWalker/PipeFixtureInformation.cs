/*
 * Holds an integer SK and a list of integer ids; the constructor sets SK to zero and the list to
 * empty.
 */
using System;
using System.Collections.Generic;
namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class PipeFixtureInformation
    {
        public int SK;
        public List<Int32> FixturIdList;

        public PipeFixtureInformation()
        {
            this.SK = 0;
            this.FixturIdList = new List<Int32>();
        }
    }
}
