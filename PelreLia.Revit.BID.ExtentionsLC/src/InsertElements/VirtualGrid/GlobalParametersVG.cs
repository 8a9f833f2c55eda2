/*
 * Gathers the schema identifiers, parameter names, category strings and a count limit that the
 * virtual grid code refers to by name.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    public static class GlobalParametersVG
    {
        /// <summary>
        /// These four are const, so their values are compiled into every caller; the fields below
        /// are plain static fields that can be reassigned at run time, and any change is then seen
        /// by every later reader.
        /// </summary>
        public const string schemaGroupingGUID = "AC2D1A6E-012E-487D-A751-B81D63F92ADC";
        public const string schemaGroupingName = "GroupingSchemaV01";

        public const string VirtualGridSchemaName = "PalcementGrid";
        public const string VirtualGridSchemaGuid = "580F22B8-8B8D-4C39-B7D4-88547D14CA57";
        /// <summary>
        /// Holds only a parameter name; the category strings compared with it are kept as separate
        /// fields below.
        /// </summary>
        public static string VirtualGridSubComponentParameter="T4R_Placement_Object_Category";
        public static string VirtualGridSubComponentParameterValue = "Diffuser";
        /// <summary>
        /// Not read-only, so changing it at run time changes the value every later reader sees.
        /// </summary>
        public static int VirtualGridMaxXYCount = 15;
        public static string VirtualGridSubComponentParameterValueSprinkler = "Sprinkler";
        public static string VirtualGridSubComponentParameterValueReturn = "Return";
        public static string VirtualGridSubComponentParameterValueSupply = "Supply";
        /// <summary>
        /// Each radius parameter name has a matching DisplayName field that holds a separate
        /// parameter name string.
        /// </summary>
        public static string VirtualGridThrowParameter = "T4R_Placement_Object_Outter_Radius_Parameter";
        public static string VirtualGridThrowParameterDisplayName = "T4R_Placement_Object_Outter_Radius_Parameter_Name";
        public static string VirtualGridCalculatedThrowParameter = "T4R_Placement_Object_Inner_Radius_Parameter";
        public static string VirtualGridCalculatedThrowParameterDisplayName = "T4R_Placement_Object_Inner_Radius_Parameter_Name";
        public static string VirtualGridClassificationTypeParameter = "T4R_Placement_Object_System_Classification";
    }

    
}
