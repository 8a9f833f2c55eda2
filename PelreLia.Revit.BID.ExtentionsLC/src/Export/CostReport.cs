/*
 * Prices model elements from a job catalog keyed by keynote, writes the results into each
 * element's BID parameters and builds an HTML report of total amounts per keynote. JobReader fills
 * mainDic from the folder at path before any element is read. Each element's area and length
 * (converted to square meters and meters) and its BID_Volume and BID_Weight (taken as stored) go
 * to the matching Job's GetAmount. That amount drives price, hours and three resource prices, and
 * it is also summed per keynote in amountDic. amountDic then becomes the ReportLine list passed
 * with mainDic to HTMLReport. Parameter.Set requires an open Revit transaction while this runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Windows.Forms;

using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
    public class CostReport
    {
        public void Export(ExternalCommandData commandData, IList<Element> elements, string path)
        {
            // The capacities are only initial sizes; both dictionaries grow as needed.
            Dictionary<string, Job> mainDic = new Dictionary<string, Job>(10000);
            
            Dictionary<string, double> amountDic = new Dictionary<string, double>(1000);

            JobReader.ReadJobFolder(mainDic, path);

            foreach (Element element in elements)
            {
                // All quantities default to 0 when the element lacks the matching parameter.
                string keynote = "";
                double volume = 0;
                double area = 0;
                double featureValue = 0;
                double weight = 0;

                Parameter parameter = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                if (parameter != null)
                {
                    string ss = parameter.AsString();
                }

                parameter = element.get_Parameter("BID_Keynote");
                if (parameter != null)
                {
                    // AsString can return null, which the null check further down guards against.
                    keynote = parameter.AsString();
                }

                parameter = element.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED);
                if (parameter != null)
                {
                    area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, parameter.AsDouble());
                }

                parameter = element.get_Parameter("BID_Volume");
                if (parameter != null)
                {
                    // Volume and weight are used in stored units, unlike area and length, which
                    // are converted.
                    volume = parameter.AsDouble();
                }

                parameter = element.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                if (parameter != null)
                {
                    featureValue = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, parameter.AsDouble());
                }

                parameter = element.get_Parameter("BID_Weight");
                if (parameter != null)
                {
                    weight = parameter.AsDouble();
                }

                parameter = element.get_Parameter("BID_Phase");
                if (parameter != null)
                {
                    int phase = parameter.AsInteger();
                }

                // These stay 0 when no job matches the keynote, so such elements get 0 written to
                // their cost parameters.
                double price = 0;
                double duration = 0;
                double mainResource = 0;
                double machinery = 0;
                double material = 0;

                if (keynote != null)
                {
                    if (mainDic.ContainsKey(keynote))
                    {
                        Job job = mainDic[keynote];
                        
                        double amount = 0;

                        amount = job.GetAmount( volume, area, featureValue, weight, 1);

                        // Amounts accumulate per keynote: two elements with amounts 4.5 and 3.0
                        // under the same keynote give 7.5.
                        if (amountDic.ContainsKey(keynote))
                        {
                            amountDic[keynote] = amountDic[keynote] + amount;
                        }
                        else
                        {
                            amountDic.Add(keynote, amount);
                        }

                        price = job.GetPrice(amount);
                        duration = job.GetHours(amount);
                        // The same amount is priced for three resource codes, whose results go to
                        // BID_Job, BID_Machinery and BID_Materials respectively.
                        mainResource = job.GetResourcePrice(amount, 1);
                        machinery = job.GetResourcePrice(amount, 70);
                        material = job.GetResourcePrice(amount, 20);
                    }
                }

                // Math.Round uses banker's rounding by default, so a duration of 7.25 becomes 7.2,
                // while 1234.567 becomes a price of 1234.57.
                price = System.Math.Round(price, 2);
                duration = System.Math.Round(duration, 1);
                mainResource = System.Math.Round(mainResource, 2);
                machinery = System.Math.Round(machinery, 2);
                material = System.Math.Round(material, 2);


                // Elements from documents other than the active UI document, such as linked
                // models, are priced but not modified.
                if ( DocumentManager.IsActiveUIDocument(commandData.Application, element.Document) )
                {
                    parameter = element.get_Parameter("BID_Cost");
                    // Each write needs the parameter to exist, to store a double and to be
                    // writable, so text or locked parameters are silently skipped.
                    if (parameter != null
                        && parameter.StorageType == StorageType.Double
                        && !parameter.IsReadOnly)
                    {
                        parameter.Set(price);
                    }

                    parameter = element.get_Parameter("BID_Duration");
                    if (parameter != null
                        && parameter.StorageType == StorageType.Double
                        && !parameter.IsReadOnly)
                    {
                        parameter.Set(duration);
                    }

                    parameter = element.get_Parameter("BID_Job");
                    if (parameter != null
                        && parameter.StorageType == StorageType.Double
                        && !parameter.IsReadOnly)
                    {
                        parameter.Set(mainResource);
                    }

                    parameter = element.get_Parameter("BID_Machinery");
                    if (parameter != null
                        && parameter.StorageType == StorageType.Double
                        && !parameter.IsReadOnly)
                    {
                        parameter.Set(machinery);
                    }

                    parameter = element.get_Parameter("BID_Materials");
                    if (parameter != null
                        && parameter.StorageType == StorageType.Double
                        && !parameter.IsReadOnly)
                    {
                        parameter.Set(material);
                    }
                }
            }

            // There is one line for each distinct keynote that matched a job; the order follows
            // dictionary enumeration.
            List<ReportLine> resultList = new List<ReportLine>(amountDic.Count);

            foreach (KeyValuePair<string, double> item in amountDic)
            {
                ReportLine rline = new ReportLine();
                rline.Keynote = item.Key;
                rline.Amount = item.Value;
                resultList.Add(rline);
            }
            
            // The report is titled with the active document's project name, whatever documents the
            // elements came from.
            HTMLReport.MakeHtmlReport(mainDic, resultList, commandData.Application.ActiveUIDocument.Document.ProjectInformation.Name);
        }
    }
}
