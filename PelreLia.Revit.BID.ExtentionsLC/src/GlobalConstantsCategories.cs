/*
 * Holds the integer values of six Revit built-in categories as static fields, each being the enum
 * cast to int, so they compare directly with integer category ids such as ElementId.IntegerValue.
 */
namespace PelreLia.Revit.BID.ExtentionsLC
{
    public class GlobalConstantsCategories
    {
       public GlobalConstantsCategories()
        { }
       public static int GenericModel = (int)Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel;

       public static int Lines = (int)Autodesk.Revit.DB.BuiltInCategory.OST_Lines;

       public static int PipeCurves = (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeCurves;

       public static int PipeFitting = (int)Autodesk.Revit.DB.BuiltInCategory.OST_PipeFitting;

       public static int Sprinklers = (int)Autodesk.Revit.DB.BuiltInCategory.OST_Sprinklers;

       public static int StructuralFraming = (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming;
    }
}
