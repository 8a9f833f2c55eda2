using System;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.FormSettings
{
    /// <summary>
    /// Keeps a form's size, location, splitter and own settings (FormData) between sessions, in
    /// one file per form in the application data folder.
    /// </summary>
    public static class FormSettingsManager
    {
        private static string GetFileName(Form form)
        {
            return "FormData_" + form.GetType().Name + ".xml";
        }

        public static void SaveFormData(Form form)
        {
            try
            {
                ApplicationData.SerializeXml(new FormData(form), GetFileName(form));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" SaveFormData(Form form) ", ex);
            }
        }

        /// <summary>
        /// A form with nothing saved keeps its own layout.
        /// </summary>
        public static void LoadFormData(Form form)
        {
            try
            {
                FormData formData = ApplicationData.DeserializeXml(typeof(FormData), GetFileName(form)) as FormData;
                if (formData != null && formData.Width > 0 && formData.Height > 0)
                {
                    formData.SetData(form);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" LoadFormData(Form form) ", ex);
            }
        }
    }
}
