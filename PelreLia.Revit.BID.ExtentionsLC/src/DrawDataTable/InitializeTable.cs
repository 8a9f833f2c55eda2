/*
 * Draws a data table into a Revit view as detail lines and text notes, then bundles them into one
 * group. The rows after the header row are split into parts of at most numberOfRowsPerTable rows.
 * The parts are placed side by side, each repeats the header, and the last data row is styled as a
 * footer. Horizontal borders come first, then vertical borders, then cell text, and each element
 * created on the way is gathered into one ElementSet that becomes the group. In update mode the
 * old group named after the view is deleted first and the new group is moved to its location.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    /// <summary>
    /// Holds only the static DrawDataTable entry point and keeps no state between calls.
    /// </summary>
    class InitializeTable
    {
        /// <summary>
        /// data[0] is the header row, and the rows after it are body rows. tableHeightArray is
        /// indexed by data row, with its last entry used for the footer row. alignmentSet,
        /// alignmentTextSet and dimensionsWidthArray are indexed by column and need at least
        /// cellsWidthArray.Count entries. When update is true, view must already hold the group
        /// this method made on an earlier run.
        /// </summary>
        public static void DrawDataTable(
            ExternalCommandData _commandData, 
            bool update, 
            Autodesk.Revit.DB.View view, string draftingName, 
            List<List<string>> data,
            List<int> alignmentSet,
            List<int> alignmentTextSet,
            TableTextTypes tableTextTypes,
            bool wrap, 
            double rowHeightFactor, 
            int numberOfRowsPerTable, 
            TableDimensions tableDimensions,
            List<DataFormattingSettings> formatingData,
            bool initTransaction4Modless = false)
        {
            // Exactly one of these two ends up started, so the commit and rollback paths check
            // each for null.
            Transaction transaction = null;
            SubTransaction subTransaction = null;
            // A modeless caller has no open transaction, so the method opens and commits its own.
            if (initTransaction4Modless)
            {
                transaction = new Transaction(_commandData.Application.ActiveUIDocument.Document, "Drawing table");
                transaction.Start();
            }

            try
            {
                // Inside the caller's transaction the table is drawn in a sub-transaction, so a
                // failed drawing can be undone without touching the caller's changes.
                if (transaction == null)
                {
                    subTransaction = new SubTransaction(_commandData.Application.ActiveUIDocument.Document);
                    subTransaction.Start();
                }
                // The progress window is closed by Finish on both the success path and the failure
                // path.
                FormProgressThread.Start("Drawing table");
                FormProgressThread.ProgressStatus("Processing data...");
                ElementSet elementSet = new ElementSet();

                TextNoteType textNoteType = null;

                Document doc = _commandData.Application.ActiveUIDocument.Document;
                UIDocument uidoc = new UIDocument(doc);

                // Stays at the origin unless update finds an old group, whose location the new
                // group is later moved to.
                XYZ offsetVector = new XYZ();

                // Table sizes are multiplied by the view scale so the drawn geometry matches them
                // at the view's printed size.
                int scale = view.Scale;

                // Only groups owned by this view and carrying the view's name are treated as the
                // earlier table; other groups are left alone.
                if (update)
                {
                    FilteredElementCollector col = new FilteredElementCollector(_commandData.Application.ActiveUIDocument.Document);
                    IList<Element> viewEls = col.OfClass(typeof(Group)).OwnedByView(view.Id).ToElements();
                    foreach (Group group in viewEls)
                    {
                        if (group.Name == view.Name)
                        {
                            var locPnt = group.Location as LocationPoint;
                            offsetVector = locPnt.Point;
                            ElementInfoCS.DeleteElement(view.Document, group);
                        }
                    }
                }

                int brdLines = 0;
                brdLines = data.Count + 1;

                int textLines = 0;
                textLines = data[0].Count + 1;

                // Sets the total step count for the progress bar from the row and column counts.
                FormProgressThread.ProgressInit(data.Count + brdLines + textLines);
                // This is the number of side-by-side parts: body rows divided by rows per part,
                // rounded up. For example, 11 data rows (a header plus 10 body rows) with 4 rows
                // per part give ceil(10 / 4) = 3 parts. With only a header row the result is 0,
                // and no borders or text are drawn.
                int partCount = (int)Math.Ceiling((double)(data.Count - 1) / numberOfRowsPerTable);
                // count2 counts drawn rows across all parts, header repeats included. count3 is
                // the data-row index used to look up row heights.
                int count2 = 0;
                int count3 = 1;

                List<double> partHeightList = new List<double>();
                for (int i = 0; i < partCount; i++)
                {
                    // Undoes the increment that the repeated header of the previous part adds, so
                    // count3 keeps pointing at the next body row. With 4 rows per part, part 0
                    // reads heights 0..4; part 1 reads height 0 for its header, then 5..8.
                    count3 -= 1;

                    double partHeight = 0;
                    // Each part starts one table width plus one header-row height to the right of
                    // the previous part. The header height serves as the gap between parts.
                    XYZ pnt1 = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) 
                        + (tableDimensions.tableHeightArray[0] * scale)) * i, 0, 0);
                    XYZ pnt2 = new XYZ(pnt1.X + (tableDimensions.cellsWidthArray.Sum() * scale), 0, 0);
                    Curve curve = doc.Application.Create.NewLineBound(pnt1, pnt2);

                    // This top border is the seed line; every other horizontal border is a copy
                    // stepped down from it.
                    DetailCurve dc = doc.Create.NewDetailCurve(view, curve);
                    elementSet.Insert(dc);

                    ElementSet es = null;

                    DetailCurve element = null; // type DetailCurve

                    XYZ vector2 = new XYZ(0, 0, 0);
                    // Each part draws its header plus up to numberOfRowsPerTable body rows. Every
                    // pass moves one border down by the height of the row it closes.
                    for (int l = 0; l < numberOfRowsPerTable + 1; l++)
                    {
                        // The total row count is data.Count - 1 body rows plus partCount headers,
                        // which ends the last, shorter part early. In the example, 10 + 3 = 13
                        // rows, so part 2 stops once count2 reaches 13.
                        if (count2 >= data.Count + (partCount - 1))
                            break;
                        if (l == 0)
                        {
                            // The first row of every part is the header, so it always uses the
                            // header height.
                            vector2 = new XYZ(0, -tableDimensions.tableHeightArray[0] * scale, 0);
                            partHeight += tableDimensions.tableHeightArray[0] * scale;
                        }
                        else if (l != 0 && count2 != ((data.Count + partCount) - 2))
                        {
                            // Body rows take the height at the current data-row index.
                            vector2 = new XYZ(0, -tableDimensions.tableHeightArray[count3] * scale, 0);
                            partHeight += tableDimensions.tableHeightArray[count3] * scale;
                        }
                        else if (count2 == ((data.Count + partCount) - 2))
                        {
                            // count2 equal to data.Count + partCount - 2 marks the final row
                            // overall, the footer, which uses the last height. In the example that
                            // is row 12.
                            vector2 = new XYZ(0, -tableDimensions.tableHeightArray.Last() * scale, 0);
                            partHeight += tableDimensions.tableHeightArray.Last() * scale;
                        }

                        // The first copy is made from the seed line. Later copies are made from
                        // the newest curve returned by the previous copy.
                        if (es == null)
                        {
                            if (dc != null && _commandData.Application.ActiveUIDocument.Document != null && view != null && vector2 != null)
                                es = MyElement.ArrayWithoutAssociate(dc, _commandData.Application.ActiveUIDocument.Document, view, true, vector2, 2);
                        }
                        else
                        {
                            // The last curve enumerated from the copy result is taken as the
                            // newest line to step from.
                            foreach (DetailCurve item in es)
                            {
                                element = item;
                            }

                            elementSet.Insert(element);

                            if (element != null && _commandData.Application.ActiveUIDocument.Document != null && view != null && vector2 != null)
                                es = MyElement.ArrayWithoutAssociate(element, _commandData.Application.ActiveUIDocument.Document, view, true, vector2, 2);
                        }

                        // Both counters advance together, which keeps the text pass below in step
                        // with these borders.
                        count2 += 1;
                        count3 += 1;

                        foreach (DetailCurve item in es)
                        {
                            element = item;
                        }

                        elementSet.Insert(element);
                        FormProgressThread.ProgressNext();
                    }
                    // The summed height of each part sets the length of that part's vertical
                    // borders and positions its footer text.
                    partHeightList.Add(partHeight);
                }

                int columnCount = tableDimensions.cellsWidthArray.Count;
                // Vertical borders for each part are a left edge running down the part's full
                // height, copied rightwards once per column width.
                for (int i = 0; i < partCount; i++)
                {
                    XYZ pnt1 = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                        (tableDimensions.tableHeightArray[0] * scale)) * i, 0, 0);

                    XYZ pnt2 = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                        (tableDimensions.tableHeightArray[0] * scale)) * i, -partHeightList[i], 0);

                    Curve curve = doc.Application.Create.NewLineBound(pnt1, pnt2);
                    DetailCurve dc = doc.Create.NewDetailCurve(view, curve);
                    elementSet.Insert(dc);
                    ElementSet es = null;
                    DetailCurve element = null;
                    for (int j = 0; j < columnCount; j++)
                    {
                        // The offset for column j is that column's width, so the copies end up at
                        // the cumulative column boundaries.
                        XYZ pnt = new XYZ(tableDimensions.cellsWidthArray[j] * scale, 0, 0);



                        if (es == null)
                        {
                            if (dc != null && _commandData.Application.ActiveUIDocument.Document != null && view != null && pnt != null)
                                es = MyElement.ArrayWithoutAssociate(dc, _commandData.Application.ActiveUIDocument.Document, view, true, pnt, 2);
                        }
                        else
                        {
                            foreach (DetailCurve item in es)
                            {
                                element = item;
                            }

                            elementSet.Insert(element);

                            if (element != null && _commandData.Application.ActiveUIDocument.Document != null && view != null && pnt != null)
                                es = MyElement.ArrayWithoutAssociate(element, _commandData.Application.ActiveUIDocument.Document, view, true, pnt, 2);
                        }
                    }

                    // Adds the final copy, the right-hand edge, which the loop above never reaches
                    // as a seed.
                    foreach (DetailCurve item in es)
                    {
                        element = item;
                    }

                    elementSet.Insert(element);
                    
                    FormProgressThread.ProgressNext();
                }

                // count4 and dataRow repeat the count2 and count3 scheme from the border pass, so
                // text rows line up with the border rows.
                int count4 = 0;
                int dataRow = 1;

                // vector3 is the text base direction. Header notes get vector4 as their up
                // direction, and body and footer notes get vector5.
                XYZ vector3 = new XYZ(1, 0, 0);
                XYZ vector4 = new XYZ(0, -1, 0);
                XYZ vector5 = new XYZ(0, 1, 0);

                for (int i = 0; i < partCount; i++)
                {
                    // Steps back one row so the repeated header does not consume a body row index.
                    dataRow = dataRow - 1;
                    XYZ point = new XYZ(0, 0, 0);
                    for (int k = 0; k < numberOfRowsPerTable + 1; k++)
                    {
                        if (count4 >= data.Count + (partCount - 1))
                            break;
                        if (k == 0)
                        {
                            // With wrapping on, the header baseline is placed one extra header
                            // text height lower when any header cell contains a line break. This
                            // makes room for a second text line.
                            if (wrap)
                            {
                                bool linefeed = false;
                                for (int i2 = 0; i2 < columnCount; i2++)
                                {
                                    // IndexOf > 0 only counts a break that comes after the first
                                    // character; a break at position 0 does not trigger the
                                    // two-line offset.
                                    if (data[0][i2].IndexOf('\n') > 0)
                                        linefeed = true;
                                }

                                if (linefeed)
                                {
                                    // Y is two text heights below the top, minus half the spare
                                    // row height, minus the header padding.
                                    point = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                                        (tableDimensions.tableHeightArray[0] * scale)) * i, 
                                        -(2 * tableDimensions.fontParameters.headerSize * scale) - 
                                        (tableDimensions.tableHeightArray[0] * scale - tableDimensions.fontParameters.headerSize * scale) / 2 - 
                                        (tableDimensions.fontParameters.headerPadding * scale), 0);
                                }
                                else
                                {
                                    point = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                                        (tableDimensions.tableHeightArray[0] * scale)) * i, 
                                        -(tableDimensions.fontParameters.headerSize * scale) - 
                                        (tableDimensions.tableHeightArray[0] * scale - tableDimensions.fontParameters.headerSize * scale) / 2 - 
                                        (tableDimensions.fontParameters.headerPadding * scale), 0);
                                }
                            }
                            else
                            {
                                point = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                                    (tableDimensions.tableHeightArray[0] * scale)) * i, 
                                    -(tableDimensions.fontParameters.headerSize * scale) - 
                                    (tableDimensions.tableHeightArray[0] * scale - tableDimensions.fontParameters.headerSize * scale) / 2 - 
                                    (tableDimensions.fontParameters.headerPadding * scale), 0);
                            }
                            textNoteType = tableTextTypes.headerType;
                        }
                        else if (k == 1)
                        {
                            // The first body row sits below the header row: it is lowered by half
                            // the extra height that rowHeightFactor adds and by the border height,
                            // then raised by the text padding.
                            point = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                                (tableDimensions.tableHeightArray[0] * scale)) * i,
                                -(tableDimensions.tableHeightArray[0] * scale) - 
                                (tableDimensions.fontParameters.textSize * rowHeightFactor * scale - tableDimensions.fontParameters.textSize * scale) / 2 - 
                                (tableDimensions.fontParameters.textBorderHeight * scale) + 
                                (tableDimensions.fontParameters.textPadding * scale), 0);
                            textNoteType = tableTextTypes.textType;
                        }
                        else
                        {
                            // Each later row moves down from the previous row's Y by the height of
                            // the row above it (dataRow - 1).
                            point = new XYZ(((tableDimensions.cellsWidthArray.Sum() * scale) +
                                (tableDimensions.tableHeightArray[0] * scale)) * i, point.Y - tableDimensions.tableHeightArray[dataRow - 1] * scale, 0);
                            textNoteType = tableTextTypes.textType;
                        }

                        for (int j = 0; j < columnCount; j++)
                        {
                            // Column 0 starts at the part's left edge plus half its width. Later
                            // columns add half the previous width and half their own, so each note
                            // lands on its cell's center.
                            if (j == 0)
                            {
                                // The footer row ignores the running Y and is placed relative to
                                // the bottom of its part: the part height minus the footer row's
                                // height, adjusted by the footer size, border height and padding.
                                if (count4 == ((data.Count + partCount) - 2))
                                {
                                    point = new XYZ(point.X + ((tableDimensions.cellsWidthArray[j] * scale) / 2), 
                                        -(partHeightList[i] - (tableDimensions.tableHeightArray.Last() * scale)) - (tableDimensions.fontParameters.footerSize * rowHeightFactor * scale - tableDimensions.fontParameters.footerSize * scale) / 2 - (tableDimensions.fontParameters.footerBorderHeight * scale) + (tableDimensions.fontParameters.footerPadding * scale), 0);
                                    FormProgressThread.ProgressNext();
                                }
                                else
                                {
                                    point = new XYZ(point.X + ((tableDimensions.cellsWidthArray[j] * scale) / 2), point.Y, 0);
                                    FormProgressThread.ProgressNext();
                                }

                                // Empty or whitespace-only cells get no note, but the cell's
                                // position is still advanced so later columns stay aligned.
                                if (!string.IsNullOrEmpty(data[k == 0 ? 0 : dataRow][j]) && data[k == 0 ? 0 : dataRow][j].Trim() != "")
                                {
                                    TextNote note = null;
                                    if (k == 0)
                                    {
                                        // Passing dimensionsWidthArray[j] multiplied and then
                                        // divided by scale gives that value unchanged as the
                                        // note's width.
                                        note = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(
                                        view, point, vector3, vector4, ((tableDimensions.dimensionsWidthArray[j] * scale) / scale), TextAlignFlags.TEF_ALIGN_CENTER, data[0][j]);
                                    }
                                    else
                                    {
                                        note = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, point, vector3, vector5, ((tableDimensions.dimensionsWidthArray[j] * scale) / scale), TextAlignFlags.TEF_ALIGN_CENTER, data[dataRow][j]);
                                    }
                                    // The footer type overrides the header or body type chosen
                                    // earlier for this row.
                                    if (count4 == ((data.Count + partCount) - 2))
                                    {
                                        note.TextNoteType = tableTextTypes.footerType;
                                    }
                                    else
                                    {
                                        note.TextNoteType = textNoteType;
                                    }

                                    // Header cells take alignment from alignmentSet and other rows
                                    // from alignmentTextSet, one entry per column.
                                    Parameter parameter = note.get_Parameter(BuiltInParameter.TEXT_ALIGN_VERT_HORZ);
                                    if (k == 0)
                                    {
                                        parameter.Set(alignmentSet[j]);
                                    }
                                    else
                                    {
                                        parameter.Set(alignmentTextSet[j]);
                                    }

                                    elementSet.Insert(note);
                                }
                            }
                            else
                            {
                                if (count4 == ((data.Count + partCount) - 2))
                                {
                                    point = new XYZ(point.X + ((tableDimensions.cellsWidthArray[j] * scale) / 2) + ((tableDimensions.cellsWidthArray[j - 1] * scale) / 2), -(partHeightList[i] - (tableDimensions.tableHeightArray.Last() * scale)) - (tableDimensions.fontParameters.footerSize * rowHeightFactor * scale - tableDimensions.fontParameters.footerSize * scale) / 2 - (tableDimensions.fontParameters.footerBorderHeight * scale) + (tableDimensions.fontParameters.footerPadding * scale), 0);
                                }
                                else
                                {
                                    point = new XYZ(point.X + ((tableDimensions.cellsWidthArray[j] * scale) / 2) + ((tableDimensions.cellsWidthArray[j - 1] * scale) / 2), point.Y, 0);
                                }

                                // For columns after the first, header cells are created even when
                                // empty. Because && binds tighter than ||, the k == 0 test
                                // overrides the emptiness check.
                                if (!string.IsNullOrEmpty(data[dataRow][j]) && data[dataRow][j].Trim() != "" || k == 0)
                                {
                                    TextNote note = null;
                                    if (k == 0)
                                    {
                                        note = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, point, vector3, vector4, ((tableDimensions.dimensionsWidthArray[j] * scale) / scale), TextAlignFlags.TEF_ALIGN_CENTER, data[0][j]);
                                        FormProgressThread.ProgressNext();
                                    }
                                    else
                                    {
                                        note = uidoc.Application.ActiveUIDocument.Document.Create.NewTextNote(view, point, vector3, vector5, ((tableDimensions.dimensionsWidthArray[j] * scale) / scale), TextAlignFlags.TEF_ALIGN_CENTER, data[dataRow][j]);
                                        FormProgressThread.ProgressNext();
                                    }

                                    if (count4 == ((data.Count + partCount) - 2))
                                    {
                                        note.TextNoteType = tableTextTypes.footerType;
                                    }
                                    else
                                    {
                                        note.TextNoteType = textNoteType;
                                    }
                                    Parameter parameter = note.get_Parameter(BuiltInParameter.TEXT_ALIGN_VERT_HORZ);
                                    if (k == 0)
                                    {
                                        parameter.Set(alignmentSet[j]);
                                    }
                                    else
                                    {
                                        parameter.Set(alignmentTextSet[j]);
                                    }

                                    elementSet.Insert(note);
                                }
                            }

                        }

                        // Advances in step with count2 from the border pass so the footer test
                        // matches the same row.
                        count4 += 1;
                        dataRow += 1;
                    }
                }

                // Borders and notes together form one group, which later update runs find by name.
                Group group2 = doc.Create.NewGroup(elementSet);

                // Moves the new group by the difference between the old group's location and its
                // own, so the table keeps its position in the view.
                if (update)
                {
                    var locPnt = group2.Location as LocationPoint;
                    XYZ offset = locPnt.Point;

                    ElementTransformUtilities.MoveElement(group2, offsetVector - offset, true);
                }

                if (!update)
                {
                    // An empty draftingName leaves the view and group type names as they are.
                    if (draftingName != "")
                    {
                        // Naming the group type after the view is what lets a later update run
                        // find this group by name.
                        view.ViewName = draftingName;
                        group2.GroupType.Name = draftingName;
                    }
                }
                else
                {
                    // Deleting the old group can leave its now-empty group type holding the view's
                    // name. That type is removed first to free the name for the new type.
                    GroupType oldType = new FilteredElementCollector(doc).OfClass(typeof(GroupType)).Cast<GroupType>()
                        .FirstOrDefault(t => t.Name == view.Name && t.Id != group2.GroupType.Id && t.Groups.IsEmpty);
                    if (oldType != null)
                        doc.Delete(oldType.Id);
                    group2.GroupType.Name = view.Name;
                }

                // The success message is shown before the commit, so it appears while the changes
                // are still open.
                FormProgressThread.Finish();
                MessageBox.Show(Localization.GetString("messageTableSuccess"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                
                // Exactly one of these two was started, so only that one is committed.
                if (transaction != null)
                    transaction.Commit();
                if (subTransaction != null)
                    subTransaction.Commit();
            }
            catch (Exception ex)
            {
                // Errors raised while rolling back are swallowed so the original exception's
                // message can still be shown. A sub-transaction is rolled back only if it is still
                // in the Started state.
                try
                {
                    if (transaction != null)
                        transaction.RollBack();
                    if (subTransaction != null && subTransaction.GetStatus() == TransactionStatus.Started)
                        subTransaction.RollBack();
                }
                catch
                {
                }
                // The progress window is closed before the error box so that it does not stay open
                // behind the message.
                FormProgressThread.Finish();
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }


}
