using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    /// <summary>
    /// The mark written to the sort-mark parameter: its parts joined in order.
    /// </summary>
    [Serializable]
    public class SMMark : List<SMMarkPart>
    {
        public SMMark()
        {
        }

        /// <summary>
        /// Points each part at the matching available parameter and drops the parts whose
        /// parameter is not available.
        /// </summary>
        public void FixAndRemoveNonAvailable(SMParameters availableParams)
        {
            var remove = new List<SMMarkPart>();
            foreach (SMMarkPart part in this)
            {
                if (part.Parameter == null || !availableParams.Contains(part.Parameter))
                    remove.Add(part);
                else
                    part.Parameter = availableParams.GetItem(part.Parameter.ID());
            }
            foreach (SMMarkPart part in remove)
                Remove(part);
        }
    }
}
