/*
 * Holds shared constants for the classification reader: library folder names, classification file
 * names, column names, and the caption used for "all categories". Column_Category and Column_Title
 * come from Revit's LabelUtils, so they match the parameter labels in the running Revit language.
 * Several other captions come from Localization.GetString. These static initializers run when the
 * class is first used.
 */
using System;
using System.Text;
using Autodesk.Revit.DB;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.UniformatClasificationReader
{
    public class GlobalParameters
    {
        public static string directory_MetricLibrary = @"Metric Library";
        public static string directory_ImperialLibrary = @"Imperial Library";
        public static string File_uniformatClassification = @"UniformatClassifications.txt";
        public static string File_omniClassClassification = @"OmniClassTaxonomy.txt";
        public static string File_CunecoClassificationFileName = @"CunecoCssClassifications.xml";
        public static string File_CunecoClassificationFileNameTMP = @"tmpCunecoCssClassifications.xml";
        public static string File_CCSSpaceFunctionClassification = @"CCSSpaceFunctionClassification.xml";

        /// <summary>
        /// String.Format puts the level number into levelTitle's {0} placeholder. A title of "Level
        /// {0}" with 2 gives "Level 2", and a title with no placeholder comes back unchanged.
        /// </summary>
        public static string GetLevelNameTitle(string levelTitle, int i)
        {
            return String.Format(levelTitle, i.ToString());
        }

        public static string column_ID = Localization.GetString("globalCaptionId");
        public static string column_MakeVisibleParamStartingString = "CCS";
        public static string column_CCSSpaceClassCode = "CCSSpaceClassCode";
        public static string column_CCSSpaceClassDescription = "CCSSpaceClassDescription";
        public static string column_CCSMainClassCode = "CCSMainClassCode";
        public static string column_CCSSpaceMainClassDescription = "CCSSpaceMainClassDescription";
        public static string column_CCSClassCodeAndDescription = "CCSClassCodeAndDescription";
        public static string column_CCSSubClassCodeAndDescription = "CCSSubClassCodeAndDescription";
        public static string column_GUID = "AGAGUID";

        /// <summary>
        /// This name must equal the table's category column name, because the browser looks up row
        /// values by it.
        /// </summary>
        public static string  Column_Category = LabelUtils.GetLabelFor(BuiltInParameter.ELEM_CATEGORY_PARAM);
        public static string Column_Code = Localization.GetString("columnNameCode");
        public static string Column_Title = LabelUtils.GetLabelFor(BuiltInParameter.ELEM_CLASSIFICATION_CODE_DESCRIPTION);

        /// <summary>
        /// Comparing a selected category with this caption turns category filtering off in the
        /// browser.
        /// </summary>
        public static string All_CategoryName = Localization.GetString("globalCaptionAll");
    }
}
