/*
 * Plain data holders used around cut-out checks and opening object types. CO_CutOutCheck gathers
 * PelreLia_CutOut items into Old and PelreLiaElementPair items into New through AddOld and AddNew.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class CO_CutOutCheck
    {
        public List<PelreLia_CutOut> Old;
        public List<PelreLiaElementPair> New;

        /// <summary>
        /// Both lists start empty so AddOld and AddNew can append at once. As public fields,
        /// callers can still replace them.
        /// </summary>
        public CO_CutOutCheck()
        {
            Old = new List<PelreLia_CutOut>();
            New = new List<PelreLiaElementPair>();
        }

        public void AddOld(PelreLia_CutOut o)
        {
            Old.Add(o);
        }

        public void AddNew(PelreLiaElementPair o)
        {
            New.Add(o);
        }
    }

    public class PelreLiaOpeningObjectType
    {
        public int Id;
        public string uId;
        public string Name;
    }
}
