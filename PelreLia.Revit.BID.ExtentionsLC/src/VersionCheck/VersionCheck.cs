/*
 * Asks a SOAP web service for the latest build string of a package and compares it with the
 * installed version to decide whether an update should be offered; a second helper picks the
 * localized caption of the update command. The service address comes from configuration, with a
 * built-in default. Any failure while contacting the service or comparing returns the value
 * gathered so far, normally false.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using System.Data;
using System.Web;


using System.Windows.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.VersionCheck;
using PelreLia.Revit.BID.ExtentionsLC.ProductVersionServiceReference;
using System.ServiceModel;

namespace PelreLia.Revit.BID.ExtentionsLC.VersionCheck
{
    public class VersionCheck
    {

        /// <summary>
        /// Gives the plain update caption for zero or one installed component; above one, the
        /// package name is formatted into the package caption.
        /// </summary>
        public static string GetUpdateFunctionName(int installedComponentsCount, string packageName)
        {
            string FunctionName = Localization.GetString("commandUpdate");

            if (installedComponentsCount > 1)
            {
                FunctionName = string.Format(Localization.GetString("commandUpdatePackage"), packageName);
            }

            return FunctionName;
        }

        public static bool IsUpdateRequiredForCurrentBuild(string CurrentPackage, int currentPackageVersionMinor,
            int currentPackagePackageDefinitionVersionMajor,
            int currentPackagePackageVersionBuild)
        {
            bool isUpdateAvailable = false;

            try
            {
                #region строй сервиса
                // Uses plain HTTP without security, with one-minute open, send and close timeouts
                // and ten minutes for receiving.
                BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                binding.Name = "SoftwareInformation";
                binding.CloseTimeout = TimeSpan.Parse("00:01:00");
                binding.OpenTimeout = TimeSpan.Parse("00:01:00");
                binding.ReceiveTimeout = TimeSpan.Parse("00:10:00");
                binding.SendTimeout = TimeSpan.Parse("00:01:00");

                // The address is a setting (appSettings key "SoftwareInformationServiceAddress" of
                // the host's configuration file), by default the maker's web service.
                EndpointAddress endpoint = new EndpointAddress(System.Configuration.ConfigurationManager.AppSettings["SoftwareInformationServiceAddress"]
                    ?? "http://server.example/WebServices/SoftwareInformation.asmx");

                SoftwareInformationSoapClient softwareInformationSoapClient = new SoftwareInformationSoapClient(binding, endpoint);
                softwareInformationSoapClient.Open();
                #endregion

                // Blocks until the service answers or the receive timeout passes; an exception
                // here is caught below and gives false.
                string latestbuildversion = softwareInformationSoapClient.GetLatestBuildVersion(CurrentPackage);

                // An empty reply, or one without four digits, an underscore and eight digits
                // somewhere in it, returns false without comparing.
                if (!string.IsNullOrEmpty(latestbuildversion))
                {
                    string pattern = "\\d\\d\\d\\d_\\d\\d\\d\\d\\d\\d\\d\\d";

                    Regex reg = new Regex(pattern);

                    if (reg.IsMatch(latestbuildversion))
                    {
                        int smallbuildversion = currentPackageVersionMinor;
                        string strsmallbuildversion = string.Empty;

                        // Pads the minor version to two digits: 5 gives 05, and 12 stays 12.
                        if (smallbuildversion < 10)
                        {
                            strsmallbuildversion = 0.ToString() + smallbuildversion.ToString();
                        }
                        else
                        {
                            strsmallbuildversion = smallbuildversion.ToString();
                        }

                        // Built as major, two-digit minor, underscore, the literal 201, then the
                        // build; major 12, minor 5 and build 3456 give 1205_2013456.
                        string currentprojectversion = currentPackagePackageDefinitionVersionMajor + strsmallbuildversion + "_"
                            + 201.ToString() + currentPackagePackageVersionBuild.ToString();

                        // Identical strings mean no update. Otherwise the two characters at index
                        // 2 of the service string are read as its minor version; in 1207_20134560
                        // that is 07, and 7 above the installed 5 flags an update.
                        if (!currentprojectversion.Equals(latestbuildversion))
                        {

                            string ser_latestsmallbuildversion = latestbuildversion.Substring(2, 2);

                            int int_ser_latestsmallbuildversion = 0;
                            object i_ser_latestsmallbuildversion = null;

                            if (int.TryParse(ser_latestsmallbuildversion, out int_ser_latestsmallbuildversion))
                            {
                                i_ser_latestsmallbuildversion = int_ser_latestsmallbuildversion;
                            }

                            if (i_ser_latestsmallbuildversion != null && int_ser_latestsmallbuildversion > smallbuildversion)
                            {
                                isUpdateAvailable = true;
                            }

                            // The part from index 5 on is read as the service build number; eight
                            // digits always fit in an int.
                            string ser_latestbuildnumber = latestbuildversion.Substring(5);

                            int int_ser_latestbuildnumber = 0;
                            object i_ser_latestbuildnumber = null;




                            if (int.TryParse(ser_latestbuildnumber, out int_ser_latestbuildnumber))
                            {
                                i_ser_latestbuildnumber = int_ser_latestsmallbuildversion;
                            }

                            // The installed string is cut at the same offset: 1205_2013456 gives
                            // 2013456, and a larger service number, such as 20134560, also flags
                            // an update.
                            string buildnumber = currentprojectversion.Substring(5);

                            int int_buildnumber = 0;
                            object i_int_buildnumber = null;

                            if (int.TryParse(buildnumber, out int_buildnumber))
                            {
                                i_int_buildnumber = int_buildnumber;
                            }

                            if (i_ser_latestbuildnumber != null && i_int_buildnumber != null && int_ser_latestbuildnumber > int_buildnumber)
                            {
                                isUpdateAvailable = true;
                            }

                        }

                        softwareInformationSoapClient.Close();

                        return isUpdateAvailable;
                    }
                }
            }
            catch { return isUpdateAvailable; }

            return isUpdateAvailable;


        }


    }
}
