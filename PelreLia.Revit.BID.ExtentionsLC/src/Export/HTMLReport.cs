using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
    /// <summary>
    /// Writes the cost report as an HTML page in the temporary folder and opens it.
    /// </summary>
    public static class HTMLReport
    {
        public static string MakeHtmlReport(Dictionary<string, Job> jobs, List<ReportLine> lines, string projectName)
        {
            var culture = CultureInfo.CurrentCulture;
            var html = new StringBuilder();
            html.AppendLine("<html><head><meta charset=\"utf-8\"><title>Cost report</title></head><body>");
            html.AppendLine("<h1>" + WebUtility.HtmlEncode(projectName ?? "") + "</h1>");
            html.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
            html.AppendLine("<tr><th>Keynote</th><th>Description</th><th>Mark</th><th>Amount</th><th>Unit</th><th>Price</th><th>Hours</th></tr>");
            double totalPrice = 0;
            double totalHours = 0;
            foreach (ReportLine line in lines)
            {
                Job job;
                jobs.TryGetValue(line.Keynote ?? "", out job);
                double price = job != null ? job.GetPrice(line.Amount) : 0;
                double hours = job != null ? job.GetHours(line.Amount) : 0;
                totalPrice += price;
                totalHours += hours;
                html.AppendLine("<tr><td>" + WebUtility.HtmlEncode(line.Keynote ?? "")
                    + "</td><td>" + WebUtility.HtmlEncode(job != null ? job.Description : "")
                    + "</td><td>" + WebUtility.HtmlEncode(line.Mark ?? "")
                    + "</td><td align=\"right\">" + Math.Round(line.Amount, 2).ToString(culture)
                    + "</td><td>" + (job != null ? job.Unit.ToString() : "")
                    + "</td><td align=\"right\">" + Math.Round(price, 2).ToString(culture)
                    + "</td><td align=\"right\">" + Math.Round(hours, 1).ToString(culture) + "</td></tr>");
            }
            html.AppendLine("<tr><th colspan=\"5\" align=\"left\">Total</th><th align=\"right\">" + Math.Round(totalPrice, 2).ToString(culture)
                + "</th><th align=\"right\">" + Math.Round(totalHours, 1).ToString(culture) + "</th></tr>");
            html.AppendLine("</table></body></html>");

            string path = Path.Combine(Path.GetTempPath(), "CostReport.html");
            File.WriteAllText(path, html.ToString(), Encoding.UTF8);
            try
            {
                Process.Start(path);
            }
            catch
            {
                // No program to show it: the file stays for the user to open.
            }
            return path;
        }
    }
}
