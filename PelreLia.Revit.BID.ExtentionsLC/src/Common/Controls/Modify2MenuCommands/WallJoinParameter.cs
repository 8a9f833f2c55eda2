/*
 * Names the shared parameter used for wall-join data and provides a helper that passes one new
 * shared parameter definition, bound to a single category, to
 * SharedParameters.CreateSharedParametersNew in the given group of the tools4RevitSharedFile file.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.Attributes;


using PelreLia.Revit.BID.ExtentionsLC.Utilities;


namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2MenuCommands
{
    public class WallJoinParameter
    {
        const string WallJoinSharedParameter = "T4R_WallJoining_Data";
        

        public bool CheckIfWallJoinParameterIsAssignedToWalls()
        {
            ConfigAppDomain.GetComponentName();
            return false;
        }
        private static void CreateNewSharedParamter(Document doc, string parameterName, BuiltInParameterGroup parameterGroup, string sharedParameterGroup = "SortMark", ParameterType parameterType = ParameterType.Text, Autodesk.Revit.DB.Category defaultCategory = null)
        {
            var dic = new CategorySet();
            dic.Insert(defaultCategory);
            // Builds a single definition keyed by its own name, with the caller's type, category
            // set and built-in group, so each call passes exactly one definition.
            var pars = new Dictionary<string, SharedParameters.Definition>();
            pars[parameterName] = new SharedParameters.Definition(parameterName, parameterType, dic, parameterGroup, false, false);
            SharedParameters.CreateSharedParametersNew(doc, SharedParameters.tools4RevitSharedFile, sharedParameterGroup, pars, false, true, false);
        }

    }
}
