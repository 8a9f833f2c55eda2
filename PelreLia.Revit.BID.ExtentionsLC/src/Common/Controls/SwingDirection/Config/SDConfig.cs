/*
 * Swing direction display settings kept per category and parameter pair and stored as XML through
 * ApplicationData under a file name built from both names. Load falls back to a fresh default
 * instance, and Save writes to the file for the current names.
 */
using System;
using System.Text;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Config
{
    [Serializable]
    public class SDConfig
    {
        public bool InversedSwingDirection;
        public string CategoryName = "Unknown";                  // initail category of element for drawing
        public string ParameterName = "Undefined";               // initail parameter

        public string MarkLeft = "Left";                        // display text of value left
        public string MarkRight = "Right";                       // display text of value right

        /// <summary>
        /// The localized strings overwrite the field initializer defaults "Left" and "Right".
        /// </summary>
        public SDConfig()
        {
            MarkLeft = Ac.Mui.Localization.GetString("SwingDirection_MarkLeft");
            MarkRight = Ac.Mui.Localization.GetString("SwingDirection_MarkRight");
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the localized marks are set before the
        /// names.
        /// </summary>
        public SDConfig(string categoryName, string parameterName)
            : this()
        {
            CategoryName = categoryName;
            ParameterName = parameterName;
        }

        public static SDConfig Load(string categoryName, string parameterName)
        {
            SDConfig data = null;
            try
            {
                // For category "Doors" and parameter "Swing" the file is
                // "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-Doors-Swing.xml".
                data = 
                    ApplicationData.DeserializeXml(typeof(SDConfig), "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + categoryName + "-" + parameterName + ".xml") as SDConfig;
                // The requested parameter name replaces the stored one, while the stored category
                // name is kept; if deserialization yields null, this line throws and the catch
                // below hands over to the fallback.
                data.ParameterName = parameterName;            
            }
            catch (Exception ex)
            { }
            // A missing file, a failed read or a null result all end up as a new instance with the
            // requested names.
            if (data == null)
            {
                data = new SDConfig(categoryName, parameterName);
            }
            return data;
        }

        /// <summary>
        /// The file name follows the current CategoryName and ParameterName, and unlike Load,
        /// errors from the write propagate to the caller.
        /// </summary>
        public void Save()
        {
            SDConfig data = this;

            ApplicationData.SerializeXml(
                data,
                "PelreLia.Revit.BID.SwingDirection.Config.SDConfig-" + CategoryName + "-" + ParameterName + ".xml");
        }
    }
}
