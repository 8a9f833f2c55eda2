/*
 * Keeps add-in settings such as the localization language, help URL, product names, component
 * names and the active function as named slots in the current AppDomain's data store, so any code
 * in the same domain can read them. Writes go through SetValue, which ignores any failure. Reads
 * go through GetValue, which returns the stored object's text, or a caller-given default when the
 * slot is empty or the read throws. InitAppDomain should run first: it fills the slots and clears
 * the active function, and until then the getters return their defaults.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Web;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{ 
    public class ConfigAppDomain
    {
        #region AppDomain funkcije

        /// <param name="code">Ključ</param>
        /// <param name="value">Vrednost</param>
        public static void SetValue(string code, string value)
        {
            // Any exception is ignored, so a failed write keeps the earlier value and the caller
            // is not told.
            try
            {
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch
            { 
            }
        }

        /// <param name="code">Ključ</param>
        public static string GetValue(string code,string defaulValue)
        {
            try
            {
                // GetData gives null for a key that was never set, or was set to null, and then
                // the default is returned.
                object test = AppDomain.CurrentDomain.GetData(code);
                if (test != null)
                {
                    return test.ToString();
                }
                else
                {
                    return defaulValue;
                }
            }
            catch
            { 
            }
            // Reached only when GetData throws.
            return defaulValue;
        }

        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_Product,
          string ApplicationData_SubProduct ,string HelpURL )

        {
            try
            {
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.LocalizationLanguage", LocalizationLanguage);
                ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.HelpURL", HelpURL);
                ConfigAppDomain.SetValue("ApplicationData_Product", ApplicationData_Product);
                ConfigAppDomain.SetValue("ApplicationData_SubProduct", ApplicationData_SubProduct);  
                Progress.HideCancelButton();
                // Clears the active function so a fresh init starts with none recorded; if
                // HideCancelButton throws, this reset is skipped, though the four values above are
                // already stored.
                SetValue("PelreLiaRevitBidExtentions.ActiveFunction", "");

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" InitAppDomain ", ex);

            }
        }

        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_Product, 
            string ApplicationData_SubProduct,
            string HelpURL, 
            string ComponentDisplayName)
        {
            // The display name is stored after the base overload returns, even if that overload
            // logged an error.
            InitAppDomain(  LocalizationLanguage , ApplicationData_Product,ApplicationData_SubProduct, HelpURL);  
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ComponentDisplayName", ComponentDisplayName);
        }
      
        public static void SetComponentName(string componentName)
        {
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ComponentName", componentName);
        }

        public static string GetComponentDisplayName()
        {
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ComponentDisplayName", "").ToString();
        }

        public static void SetActiveFunction(string value)
        {
            ConfigAppDomain.SetValue("PelreLiaRevitBidExtentions.ActiveFunction", value);
        }
        public static string GetActiveFunction()
        {
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ActiveFunction", "").ToString();
        }

         
        /// <summary>
        /// Return Komponente Name 
        /// </summary>
        public static string GetComponentName()
        {
            // Falls back to "tools4revit" when SetComponentName has not been called.
            return ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.ComponentName", "tools4revit").ToString();
        }
 

        /// <summary>
        /// Prikaz spletne pomoči
        /// </summary>
        public static void ShowHelp()
        {
            try
            {
                // A null default lets the check below tell a missing URL apart; a stored empty
                // string would still be passed to OpenLink.
                String urlHelp = ConfigAppDomain.GetValue("PelreLiaRevitBidExtentions.HelpURL", null);

                if (urlHelp != null)
                {
                    HttpLinkLauncher.OpenLink(urlHelp);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowHelp()  ", ex);
            }
        }
        #endregion

    }
}
