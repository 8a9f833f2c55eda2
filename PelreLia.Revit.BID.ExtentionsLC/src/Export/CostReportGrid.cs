using System.Collections.Generic;
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.DB.Architecture;
namespace PelreLia.Revit.BID.ExtentionsLC.Export
{
	public class CostReportGrid
    { 

		
		/// <summary>
		/// Prices each selected grid row whose BID_Keynote matches a job read from the folder at
		/// path, then writes one HTML report for the whole selection. Rows with no keynote or an
		/// unknown keynote are dropped from the report.
		/// </summary>
		public void Export(Autodesk.Revit.DB.Document document,System.Windows.Forms.DataGridView dg,string path)
		{ 
			Dictionary<string, Job> data = new Dictionary<string, Job>(10000);
			List<ReportLine> reportLines = new List<ReportLine>(dg.SelectedRows.Count+1);
			
			JobReader.ReadJobFolder(data, path); 
			
			 
			
			foreach (System.Windows.Forms.DataGridViewRow r  in dg.SelectedRows)
			{ 
				// Quantities stay 0 when a cell is missing or holds another type, so a failed cast
				// prices that quantity as zero instead of skipping the row. A row is one element, so
				// its count is 1 (as CostReport counts each element) unless a Count column says more.
				double Area = 0, Volume = 0, Count = 1, Length = 0, Weight = 0;
				string Mark = ""; 
				string key;; 
				
				try
				{
					key = r.Cells["BID_Keynote"].Value as string;
				}
				catch (Exception)
				{
					continue;
				}

				try
				{
					// The unboxing cast only succeeds when the cell holds a boxed int; any other
					// type throws and leaves Count at 1.
					Count = (int)r.Cells["Count"].Value;
				}
				catch (Exception)
				{ 
				}	
				try
				{
					Volume = (double)r.Cells["Calculated Volume"].Value;
				}
				catch (Exception)
				{ 
				}
				
				try
				{
					Weight = (double)r.Cells["Calculated Weight"].Value;
				}
				catch (Exception)
				{ 
				}
				
				try
				{
					Area = (double)r.Cells["Area"].Value;
					// Area is first turned back into internal units using the document's display
					// unit, then into square meters, so pricing is always metric whatever the
					// project shows.
					Area = MyUnit.CovertToAPI(Area , document, UnitType.UT_Area );
					Area = MyUnit.CovertFromAPI(DisplayUnitType.DUT_SQUARE_METERS, Area);
				}
				catch (Exception)
				{ 
				}		
				
				try
				{
					Length = (double)r.Cells["Length"].Value;
					Length = MyUnit.CovertToAPI(Length, document, UnitType.UT_Length);
					Length = MyUnit.CovertFromAPI(DisplayUnitType.DUT_METERS, Length);
				}
				catch (Exception)
				{ 
				}				
				
				try
				{
					Mark = r.Cells["Mark"].Value as string;
				}
				catch (Exception)
				{ 
				}
				 
				// Only rows whose key is known to the job data reach the report; a null key is
				// checked first because ContainsKey throws on null.
				if (key!=null && data.ContainsKey(key))
				{
					Job job = data[key];
					double price = 0.0 ;
					price = job.GetAmount(Volume, Area, Length, Weight, Count);
					ReportLine line =new ReportLine();
					line.Keynote = key;
					line.Amount =price;
					line.Mark = Mark;
					reportLines.Add(line);
				}
			}

			   HTMLReport.MakeHtmlReport(data, reportLines, document.ProjectInformation.Name);
             
            return;                   
		}

    }

}
