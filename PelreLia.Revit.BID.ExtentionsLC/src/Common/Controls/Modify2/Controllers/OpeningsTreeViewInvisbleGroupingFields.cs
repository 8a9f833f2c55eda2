/*
 * Supplies the names of fields that the openings tree view keeps out of its grouping. These are
 * the change-type field named in GlobalParametersOpenings and the OpeningUID field.
 */
using System.Collections.Generic;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class OpeningsTreeViewInvisbleGroupingFields : ITreeViewInvisbleGroupingFields
    {
        private List<string> invisibleGroupingFields ;

        public List<string> InvisibleGroupingFields
        {
            get { return invisibleGroupingFields; }
            // Assigning replaces the whole list, and the list set by the constructor is dropped.
            set { invisibleGroupingFields = value; }
        }

        public OpeningsTreeViewInvisbleGroupingFields()
        {
            // The constructor builds a new list, so instances do not share one list.
            List<string> invisibleFields = new List<string>();
            invisibleFields.Add(Common.Openings.GlobalParametersOpenings.ChangeTypeOpeningFiledName);
            invisibleFields.Add("OpeningUID");
            this.invisibleGroupingFields = invisibleFields;
        }

    }
}
