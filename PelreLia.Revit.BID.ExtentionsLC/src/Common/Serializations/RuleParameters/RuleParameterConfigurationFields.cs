/*
 * Holds the field definitions of a rule parameter configuration, together with the name of its key
 * field, and looks up a field by name.
 */
using System;
using System.Collections.Generic;

using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters
{
    public class RuleParameterConfigurationFields
    {
        public List<RuleParameterConfigurationField> Fields;
        public string KeyFieldName;

        /// <summary>
        /// Uses a linear search that returns the first field whose Name exactly matches, with case
        /// counting. Returns null when no field matches. A null Fields list throws inside the try,
        /// is logged, and also gives null.
        /// </summary>
        public RuleParameterConfigurationField GetField(string fieldName)
        {
            try
            {
                foreach (RuleParameterConfigurationField field in Fields)
                {
                    if (field.Name == fieldName)
                    {
                        return field;
                    }
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" aaaa  ", exception);
            }
            return null;
        }
    }
}
