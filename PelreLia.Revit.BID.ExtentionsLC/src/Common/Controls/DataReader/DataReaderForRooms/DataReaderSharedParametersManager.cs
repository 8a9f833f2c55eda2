/*
 * Reports the outcome of shared-parameter creation to the user. CreateSharedParametersFromColumns
 * passes the definitions to SharedParameters.CreateSharedParametersNew. It then reads the created
 * and existing name lists from static properties of SharedParameters and hands them to
 * ShowMessageAboutParameters. The messages appear only when showMessages is true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Ac.Mui;

using PelreLia.Revit.BID.ExtentionsLC.Utilities;



namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataReader.DataReaderForRooms
{
    public class DataReaderSharedParametersManager
    {
        /// <summary>
        /// Builds one text from two localized templates and shows it in an information box. The
        /// existing argument fills the messageSharedParametersExist template first, followed by a
        /// newline. The created argument then fills the messageSharedParametersCreatedNew template.
        /// </summary>
        public static void ShowMessageAboutParameters(string created, string existing)
        {
            string strExistParams = created;
            string strCreatedParams = existing;
            string str3 = string.Empty;
            // A null or empty list is replaced by " - " and a newline, because null concatenation
            // yields just that text, so each template still gets a visible placeholder.
            if (string.IsNullOrEmpty(strCreatedParams))
            {
                strCreatedParams = strCreatedParams + " - \n";
            }
            {
                str3 = str3 + string.Format(Localization.GetString("messageSharedParametersExist"), strCreatedParams);
                str3 = str3 + "\n";
            }
            if (string.IsNullOrEmpty(strExistParams))
            {
                strExistParams = strExistParams + " - \n";

            }
            {
                str3 = str3 + string.Format(Localization.GetString("messageSharedParametersCreatedNew"), strExistParams);
            }
            if (!string.IsNullOrEmpty(str3))
            {
                System.Windows.Forms.MessageBox.Show(str3, Localization.GetString("messageBoxCaptionMessage"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        public static void CreateSharedParametersFromColumns(Document document, BuiltInCategory category, string ParameterFile, string ParameterGroupName, Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition> forCreationParamDefs, bool showMessages = true)
        {
            try
            {
                // A null or empty dictionary skips creation and only shows the "no parameters"
                // message.
                if (forCreationParamDefs != null && forCreationParamDefs.Count > 0)
                {
                    Categories categories = document.Settings.Categories;
                    CategorySet categorySet = new CategorySet();
                    categorySet.Insert(categories[category]);
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreateSharedParametersNew(document, ParameterFile, ParameterGroupName, forCreationParamDefs, false, true, false);
                    // The result lists come from static properties of SharedParameters, so they
                    // are read right after the call.
                    string createdParams = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreatedParameters;
                    string existParams = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.ExistingParameters;
                    if (showMessages)
                    {
                        ShowMessageAboutParameters(createdParams, existParams);
                    }
                }
                else
                {
                    if (showMessages)
                    {
                        System.Windows.Forms.MessageBox.Show(Localization.GetString("messageNoParametersForCreation"), Localization.GetString("messageBoxCaptionMessage"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one inside parameter creation, ends here. When
                // showMessages is false it is swallowed with no trace.
                if (showMessages)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(), ConfigAppDomain.GetComponentDisplayName(),
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }
    }
}
