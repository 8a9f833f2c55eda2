/*
 * Holds one parameter choice as a name, a value and a BuiltInParameter, each behind a plain
 * get/set property. setParameters assigns all three at once and returns a new two-item list with
 * the name first and the value second.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings.Serialization
{
    public class CORvtSelectedGroupParameters
    {
        /// <summary>
        /// Both strings start empty rather than null, so reading ParameterName or ParameterValue
        /// before any assignment returns an empty string.
        /// </summary>
        string parameterName = string.Empty;
        string parameterValue = string.Empty;

        BuiltInParameter builtInParameter;

        public BuiltInParameter oBuiltInParameter
        {
            get { return builtInParameter; }
            set { builtInParameter = value; }
        }
        public string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value; }
        }
        public string ParameterValue
        {
            get { return parameterValue; }
            set { parameterValue = value; }
        }

        public List<string> setParameters(string parameterName, string parameterValue, BuiltInParameter builtInParameter)
        {
            List<string> builder = new List<string>();
            this.builtInParameter = builtInParameter;
            this.parameterName = parameterName;
            this.parameterValue = parameterValue;
            builder.Add(parameterName);
            builder.Add(parameterValue);
            return builder;
        }
    }
}
