/*
 * Collects a family instance's writable parameters into ParameterInformation objects, then later
 * passes each one back to a family instance through RestoreParameter, in list order.
 */
using System.Collections.Generic;
using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid
{
    public class Parameters
    {
        public static List<ParameterInformation> SaveParameters(Autodesk.Revit.DB.FamilyInstance fi)
        {
            List<ParameterInformation> parameters = new List<ParameterInformation>();
            foreach (Autodesk.Revit.DB.Parameter parameter in fi.Parameters)
            {
                // Read-only parameters are skipped, so the returned list never includes them.
                if (!parameter.IsReadOnly)
                {
                    var pi = new ParameterInformation(parameter);
                    parameters.Add(pi);
                }
            }
            return parameters;
        }

        public static void RestoreParameters(Autodesk.Revit.DB.FamilyInstance fi, List<ParameterInformation> parameters, bool checkForHasValue = true)
        {
            // Any exception ends the loop silently, so parameters after the failing one are not
            // restored and the caller gets no error.
            try
            {
                foreach (ParameterInformation pi in parameters)
                {
                    pi.RestoreParameter(fi, checkForHasValue);
                }
            }
            catch { }
        }
    }
}
