/*
 * Supplies two legend-component helpers. One builds a value/name table of seven view kinds with
 * localized labels. The other scans an element set and reports the category of the first legend
 * component it refers to, along with the view setting stored on that component.
 */
using System.Text;

using System.Data;

using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class LegendUtilities
    {
        public static DataTable GetLegenComponentViews()
        {
            // Value holds the EViewType integer and Name holds the localized label. Rows keep the
            // order in which they are added, starting with FloorPlan.
            var dataTable = new DataTable("LegenComponentViews");

            dataTable.Columns.Add("Value", typeof(int));
            dataTable.Columns.Add("Name");

            dataTable.Rows.Add((int)EViewType.FloorPlan, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_FloorPlan"));
            dataTable.Rows.Add((int)EViewType.ElevationFront, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationFront"));
            dataTable.Rows.Add((int)EViewType.ElevationBack, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationBack"));
            dataTable.Rows.Add((int)EViewType.ElevationLeft, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationLeft"));
            dataTable.Rows.Add((int)EViewType.ElevationRight, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_ElevationRight"));
            dataTable.Rows.Add((int)EViewType.Section, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_Section"));
            dataTable.Rows.Add((int)EViewType.CeilingPlan, Ac.Mui.Localization.GetString("comboBoxItemLegenComponentViews_CeilingPlan"));

            return dataTable;
        }
        /// <summary>
        /// Both ref values are reset first, so the caller's inputs are ignored. With an empty set,
        /// or with no matching element, they come back as -1 and the FloorPlan value.
        /// </summary>
        public static void GetLegendComponentCategoryData(Document oDocument, ElementSet esElements, ref int CategoryIdValue, ref int ViewId)
        {
            CategoryIdValue = -1;
            ViewId = (int)EViewType.FloorPlan;

            foreach (Element oElement in esElements)
            {                
                if (oElement != null)
                {                    
                    Parameter oParameter = oElement.get_Parameter(BuiltInParameter.LEGEND_COMPONENT);

                    if (oParameter!= null)
                    {
                        // legend component element as a point
                        Element FromElement = ElementInfoCS.GetElement(oDocument, oParameter.AsElementId());
                        
                        // The first element whose LEGEND_COMPONENT id resolves to an element with
                        // a category wins, and later elements are not inspected.
                        if ((FromElement != null) && (FromElement.Category != null))
                        {                            
                            CategoryIdValue = FromElement.Category.Id.IntegerValue;

                            Parameter oParameterView = oElement.get_Parameter(BuiltInParameter.LEGEND_COMPONENT_VIEW);

                            if (oParameterView != null)
                            {                                                                
                                // When the view parameter is missing, ViewId keeps the FloorPlan
                                // default even though CategoryIdValue has been found.
                                ViewId = oParameterView.AsInteger();
                            }

                            return;
                        }
                    }
                }
            }
        }
    }
}
