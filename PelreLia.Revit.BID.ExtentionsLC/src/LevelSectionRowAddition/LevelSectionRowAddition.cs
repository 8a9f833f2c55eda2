/*
 * Splits table rows by building level: each element row that spans more than one level gets copies
 * tagged with the other levels it reaches. Levels are collected and sorted once, one non-template
 * 3D view is picked for bounding boxes, and then each original row is compared with every level
 * interval with a 0.1 tolerance. Rows are added to the same table passed in, and only the rows
 * present at the start are examined.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Data;
#endregion

namespace PelreLia.Revit.BID.ExtentionsLC.LevelSectionRowAddition
{
    public class LevelSectionRowAddition
    {

        /// <summary>
        /// Each row must hold an Element in "ElementObject" and have a "LevelSection" column. An
        /// empty LevelSection is filled with the element's Level name before any copies are made.
        /// </summary>
        public static void AddLevelSelectionRows(ref DataTable dsData, ExternalCommandData commandData)
        {
            // DataTable is a reference type, so dsDataCopy is the same table as dsData, and rows
            // added through either name appear in both.
            DataTable dsDataCopy = dsData;
            Autodesk.Revit.DB.Document oDoc = commandData.Application.ActiveUIDocument.Document;
            //Collect the levels from the model
            FilteredElementCollector oElements = new FilteredElementCollector(oDoc);
            IList<Element> ListLevelElements = oElements.OfClass(typeof(Level)).ToElements();

            List<Level> listLevel = new List<Level>();
            foreach (Element ele in ListLevelElements)
            {
                listLevel.Add(ele as Level);
            }
            // The interval tests below treat neighbouring entries as the lower and upper level, so
            // they depend on the order that LevelListSorter gives.
            listLevel.Sort(new LevelListSorter());
            View3D ActiveView3D = null;
            FilteredElementCollector collector = new FilteredElementCollector(oDoc);
            ICollection<Element> collection = collector.OfClass( typeof( View3D ) ).ToElements();
            // Each non-template 3D view overwrites the previous one, so the last one in collector
            // order is used. If none exists, ActiveView3D stays null.
            foreach (Element e in collection)
            {
                View3D view3d = e as View3D;
                if ( ! view3d.IsTemplate )
                {
                    ActiveView3D = view3d; 
                }
            }
            // The count is taken once, before any rows are added, so the added rows are never
            // examined themselves.
            int RowsCount = dsDataCopy.Rows.Count;
            for (int ElementRowCount = 0; ElementRowCount < RowsCount; ElementRowCount++)//Now each row in the datatable corresponds to family instance, so family instance by family instance we are entering in the for loop
            {
                //Get the unique element from each data rows
                Element uniqueid = dsDataCopy.Rows[ElementRowCount]["ElementObject"] as Element;
                if (string.IsNullOrEmpty(dsDataCopy.Rows[ElementRowCount]["LevelSection"].ToString()))
                {
                    dsDataCopy.Rows[ElementRowCount]["LevelSection"] = uniqueid.Level.Name;
                }
                XYZ BeamMinPt = null;
                XYZ BeamMaxPt = null;
                // Only the Z values of the box's Min and Max are used, as the bottom and top of
                // the element in the tests below.
                BoundingBoxXYZ box = uniqueid.get_BoundingBox(ActiveView3D);
                BeamMinPt = box.Min;
                BeamMaxPt = box.Max;
                int levelsCount = ListLevelElements.Count;
                // Each level index is tested against the interval from that level up to the next
                // one. The if/else chain adds at most one copy per level for each original row.
                // Example: levels at 0, 10 and 20 with the element from Z 2 to 15 add rows for the
                // levels at 0 and 10. The level at 20 gets none, because 20.1 > 15.
                for (int levelCount = 0; levelCount < levelsCount; levelCount++)
                {
                    Level Lvl1 = null;
                    Level Lvl2 = null;
                    double dblLevelHeightOfLevel1 = 0;
                    double dblLevelHeightOfLevel2 = 0;
                    // The topmost level has no upper neighbour, so dblLevelHeightOfLevel2 stays 0
                    // for it. When there is only one level, the first-level test below runs with
                    // an upper elevation of 0.
                    if (levelCount != levelsCount - 1)
                    {
                        Lvl1 = listLevel[levelCount];
                        Lvl2 = listLevel[levelCount + 1];
                        dblLevelHeightOfLevel1 = Lvl1.Elevation;
                        dblLevelHeightOfLevel2 = Lvl2.Elevation;
                    }
                    else
                    {
                        Lvl1 = listLevel[levelCount];
                        dblLevelHeightOfLevel1 = Lvl1.Elevation;
                    }
                    if (levelCount == 0)
                    {
                        // The lowest level is chosen when the element's bottom lies at least 0.1
                        // above it and more than 0.1 below the next level.
                        if (dblLevelHeightOfLevel1 + 0.1 <= BeamMinPt.Z && dblLevelHeightOfLevel2 - 0.1 > BeamMinPt.Z)
                        {
                            DataRow newRow = dsData.NewRow();
                            foreach (DataColumn col in dsData.Columns)
                            {
                                newRow[col.ColumnName] = dsData.Rows[ElementRowCount][col.ColumnName];
                            }
                            newRow["LevelSection"] = listLevel[levelCount].Name;
                            // A copy is added only when its level differs from the original row's
                            // LevelSection. Because the original keeps its own level, that level
                            // is never listed twice.
                            if(dsData.Rows[ElementRowCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())                           
                                dsData.Rows.Add(newRow);
                        }
                    }
                    else if (levelCount == levelsCount - 1)
                    {
                        // The topmost level is chosen when the element's top reaches at least 0.1
                        // above it.
                        if (dblLevelHeightOfLevel1 + 0.1 <= BeamMaxPt.Z)
                        {
                            DataRow newRow = dsData.NewRow();
                            foreach (DataColumn col in dsData.Columns)
                            {
                                newRow[col.ColumnName] = dsData.Rows[ElementRowCount][col.ColumnName];
                            }
                            newRow["LevelSection"] = listLevel[levelCount].Name;
                            if(dsData.Rows[ElementRowCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                                dsData.Rows.Add(newRow);
                        }
                    }
                    else if (dblLevelHeightOfLevel1 <= BeamMinPt.Z && dblLevelHeightOfLevel2 - 0.1 > BeamMinPt.Z && dblLevelHeightOfLevel2 <= BeamMaxPt.Z - 0.1)
                    {
                        // Middle level where the element starts inside this interval and continues
                        // at least 0.1 past the next level.
                        DataRow newRow = dsData.NewRow();
                        foreach (DataColumn col in dsData.Columns)
                        {
                            newRow[col.ColumnName] = dsData.Rows[ElementRowCount][col.ColumnName];
                        }
                        newRow["LevelSection"] = listLevel[levelCount].Name;
                        if(dsData.Rows[ElementRowCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                            dsData.Rows.Add(newRow);
                    }
                    else if (dblLevelHeightOfLevel1 >= BeamMinPt.Z && dblLevelHeightOfLevel2 <= BeamMaxPt.Z - 0.1)
                    {
                        // Middle level fully covered: the element starts at or below it and ends
                        // at least 0.1 above the next level.
                        DataRow newRow = dsData.NewRow();
                        foreach (DataColumn col in dsData.Columns)
                        {
                            newRow[col.ColumnName] = dsData.Rows[ElementRowCount][col.ColumnName];
                        }
                        newRow["LevelSection"] = listLevel[levelCount].Name;
                        if(dsData.Rows[ElementRowCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                            dsData.Rows.Add(newRow);
                    }
                    else if(dblLevelHeightOfLevel1 < BeamMaxPt.Z - 0.1 && dblLevelHeightOfLevel2 >= BeamMaxPt.Z - 0.1)
                    {
                        // Middle level where the element's top, less 0.1, falls inside the
                        // interval, so the element ends within this storey.
                        DataRow newRow = dsData.NewRow();
                        foreach (DataColumn col in dsData.Columns)
                        {
                            newRow[col.ColumnName] = dsData.Rows[ElementRowCount][col.ColumnName];
                        }
                        newRow["LevelSection"] = listLevel[levelCount].Name;
                        if(dsData.Rows[ElementRowCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                            dsData.Rows.Add(newRow);
                    }
                }
            }
        }
    }
}
