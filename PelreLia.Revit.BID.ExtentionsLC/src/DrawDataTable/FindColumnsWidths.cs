/*
 * Estimates the size of a table to be drawn in a Revit document from its cell strings and three
 * Revit text types: one for the header, one for the body and one for the footer. The public method
 * measures each column with System.Drawing fonts built from those types. It calls WrapText to
 * break long header and body strings at the space nearest their middle, and later joins body cells
 * back when the unbroken text fits. These edits are made in place on the passed grid. Column
 * widths get a shared padding and row heights come from text sizes and line breaks; the totals are
 * converted with MyUnit and returned in a TableDimensions together with the edited grid.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Drawing;
using System.Drawing.Text;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using System.Linq;

namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    class FindColumnsWidths
    {
        /// <summary>
        /// Row 0 is treated as the header and the last row as the footer. The width code reads the
        /// last row and calls Max on the body widths, so data needs at least two rows.
        /// </summary>
        public static TableDimensions calculateTableDimmensions(Document document, Graphics datagridGraphics, List<List<string>> data, TableTextTypes tableTextTypes, string rowHeightFactor, int rowsNumber, Boolean divide, List<DataFormattingSettings> formatingContent)
        {
            
            // newData points to the same list as data, so the wrapping done on data below is what
            // is returned as newData, and the caller's list changes too.
            List<List<string>> newData = data;
            double rowFactor = 0.0;
            // If the factor text does not parse, rowFactor stays 0 and every row except the header
            // gets height 0 below.
            double.TryParse(rowHeightFactor, out rowFactor);
            
            // The column count comes from the first row; every row and formatingContent are
            // indexed up to it, so each needs at least this many entries.
            int columns = data[0].Count();
            int rows = data.Count();
            String headerFont = "";
            String dataFont = "";
            String footerFont = "";
            double dataTextSize = 0;
            double headerTextSize = 0;
            double footerTextSize = 0;
            dataTextSize = tableTextTypes.textType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
            dataFont = tableTextTypes.textType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();
            headerTextSize = tableTextTypes.headerType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
            headerFont = tableTextTypes.headerType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();
            footerTextSize = tableTextTypes.footerType.get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble();
            footerFont = tableTextTypes.footerType.get_Parameter(BuiltInParameter.TEXT_FONT).AsString();

            // Each text size becomes a "Mm" value: the size divided by one fixed divisor plus a
            // top allowance (the size divided by another). The largest of the three is
            // maxTextSize, which is later added to every column as padding.
            double headerTextTopSpawn = headerTextSize / 11.824324324324325;
            double headerTextSizeMm = headerTextSize/3.8251366120218577 + headerTextTopSpawn;
            double dataTextTopSpawn = dataTextSize / 11.824324324324325;
            double dataTextSizeMm =  dataTextSize/3.8251366120218577 + dataTextTopSpawn;
            double footerTextTopSpawn = footerTextSize / 11.824324324324325;
            double footerTextSizeMm = footerTextSize/3.8251366120218577 + footerTextTopSpawn;

            List<double> textSizes = new List<double>(3){headerTextSizeMm, dataTextSizeMm, footerTextSizeMm };
            double maxTextSize = textSizes.Max();
            FontParameters fontParameters = new FontParameters(dataTextSize, headerTextSize, footerTextSize, headerTextTopSpawn, headerTextSizeMm, dataTextTopSpawn, dataTextSizeMm, footerTextTopSpawn, footerTextSizeMm, maxTextSize);

            
            List<double> columnWidths = new List<double>(columns);
            // These fonts take the Revit font names and raw text size values as their em size, and
            // are used only to measure strings.
            Font headerFontForColumnWidth = new Font(headerFont, (float)headerTextSize);
            Font dataFontForColumnWidth = new Font(dataFont, (float)dataTextSize);
            Font footerFontForColumnWidth = new Font(footerFont, (float)footerTextSize);
            List<double> tempColumnWidths = new List<double>();
            tempColumnWidths.Clear();
            for (int i=0; i<columns; i++)
            {
                tempColumnWidths.Clear();
                
                var columnHeaderWidth = datagridGraphics.MeasureString(formatingContent[i].columnHeaderName, headerFontForColumnWidth);
                var chw = Convert.ToDouble(columnHeaderWidth.Width);

                // The header cell is measured in the header font and the footer cell in the footer
                // font; beginDataW holds the width chosen for the column.
                var beginDataWidth = datagridGraphics.MeasureString(data[0][i], headerFontForColumnWidth);
                double beginDataW = Convert.ToDouble(beginDataWidth.Width);

                var endDataWidth = datagridGraphics.MeasureString(data[rows - 1][i], footerFontForColumnWidth);
                double endDataW = Convert.ToDouble(endDataWidth.Width);

                // The body loop runs up to the last row inclusive, so the footer cell is also
                // measured here, in the data font.
                for (int row =1; row < rows; row++)
                {
                    tempColumnWidths.Add(datagridGraphics.MeasureString(data[row][i], dataFontForColumnWidth).Width);
                    if (formatingContent[i].wrapText)
                    {

                        
                        // A body cell is wrapped only if its column has wrapText, it measures
                        // wider than the header cell and it holds no line break yet. After
                        // wrapping, the width list is rebuilt from all body rows so that Max sees
                        // the new, narrower width.
                        if (Convert.ToDouble(datagridGraphics.MeasureString(data[0][i], headerFontForColumnWidth).Width) < Convert.ToDouble(datagridGraphics.MeasureString(data[row][i], dataFontForColumnWidth).Width) && data[row][i].IndexOf('\n') < 0)
                        {
                            data[row][i] = WrapText(data[row][i]);
                            tempColumnWidths.Clear();
                            for (int rfors= 1; rfors < rows; rfors++)
                            {
                                tempColumnWidths.Add(datagridGraphics.MeasureString(data[rfors][i], dataFontForColumnWidth).Width);
                            }

                        }
                    }
                }  
                // The header is the widest case: with wrapHeaderName it is wrapped and
                // re-measured, otherwise its width stands. For example, header 150, body max 100,
                // footer 40, wrapped header 90: 90 < 100 and 100 > 40, so the width becomes 100.
                if (beginDataW> tempColumnWidths.Max() && beginDataW > endDataW)
                {
                    if (formatingContent[i].wrapHeaderName)
                    {
                        data[0][i] = WrapText(data[0][i]);
                        beginDataWidth = datagridGraphics.MeasureString(data[0][i], headerFontForColumnWidth);
                        beginDataW = Convert.ToDouble(beginDataWidth.Width);

                        if (beginDataW < tempColumnWidths.Max() && tempColumnWidths.Max() > endDataW) {
                            beginDataW = tempColumnWidths.Max();
                        } else if (beginDataW < endDataW && tempColumnWidths.Max() < endDataW)

                        {
                            beginDataW = endDataW;
                        } 
                    }
                    
                } else if (beginDataW < tempColumnWidths.Max() || beginDataW < endDataW)
                {
                    // When the header is narrower than the body or the footer, the larger of body
                    // max and footer wins, with ties going to the footer. For example, header 80,
                    // body 120, footer 60 gives 120. When the header equals the larger one, its
                    // width is kept.
                    if (tempColumnWidths.Max() > endDataW)
                    {
                        beginDataW = tempColumnWidths.Max();
                    } else if (tempColumnWidths.Max() < endDataW)
                    {
                        beginDataW = endDataW;
                    } else
                    {
                        beginDataW = endDataW;
                    }
                }
                
                
                // Second pass: the width from the first pass is thrown away here. What that pass
                // leaves behind is the wrapped strings in data, so this pass measures the grid
                // after the first round of wrapping and picks the final width in the same way.
                tempColumnWidths.Clear();
                columnHeaderWidth = datagridGraphics.MeasureString(data[0][i], headerFontForColumnWidth);
                beginDataW = Convert.ToDouble(columnHeaderWidth.Width);

                endDataWidth = datagridGraphics.MeasureString(data[rows - 1][i], footerFontForColumnWidth);
                endDataW = Convert.ToDouble(endDataWidth.Width);

                for (int row = 1; row < rows; row++)
                {
                    tempColumnWidths.Add(datagridGraphics.MeasureString(data[row][i], dataFontForColumnWidth).Width);
                    if (formatingContent[i].wrapText)
                    {
                        if (Convert.ToDouble(datagridGraphics.MeasureString(data[0][i], headerFontForColumnWidth).Width) < Convert.ToDouble(datagridGraphics.MeasureString(data[row][i], dataFontForColumnWidth).Width) && data[row][i].IndexOf('\n') < 0)
                        {
                            data[row][i] = WrapText(data[row][i]);
                            tempColumnWidths.Clear();
                            for (int rfors = 1; rfors < rows; rfors++)
                            {
                                tempColumnWidths.Add(datagridGraphics.MeasureString(data[rfors][i], dataFontForColumnWidth).Width);
                            }

                        }
                    }
                    
                }
                if (beginDataW > tempColumnWidths.Max() && beginDataW > endDataW)
                {   
                    // Unlike the first pass, the header is wrapped here only if it holds no line
                    // break yet.
                    if (formatingContent[i].wrapHeaderName && data[0][i].IndexOf('\n') < 0)
                    {
                        data[0][i] = WrapText(data[0][i]);
                        beginDataWidth = datagridGraphics.MeasureString(data[0][i], headerFontForColumnWidth);
                        beginDataW = Convert.ToDouble(beginDataWidth.Width);

                        if (beginDataW < tempColumnWidths.Max() && tempColumnWidths.Max() > endDataW)
                        {
                            beginDataW = tempColumnWidths.Max();
                        }
                        else if (beginDataW < endDataW && tempColumnWidths.Max() < endDataW)

                        {
                            beginDataW = endDataW;
                        }
                    }

                }
                else if (beginDataW < tempColumnWidths.Max() || beginDataW < endDataW)
                {
                    if (tempColumnWidths.Max() > endDataW)
                    {
                        beginDataW = tempColumnWidths.Max();
                    }
                    else if (tempColumnWidths.Max() < endDataW)
                    {
                        beginDataW = endDataW;
                    }  else
                    {
                        beginDataW = endDataW;
                    }
                }
                    // Undoes wraps that turned out unnecessary: a body cell with a line break is
                    // joined back with spaces when the joined text measures narrower than the
                    // column's final width. Every line break in the cell is replaced, not only the
                    // one WrapText added.
                    for (int rowTemp = 1; rowTemp < rows; rowTemp++)
                {
                    string textFromData = data[rowTemp][i];
                    if  (textFromData.IndexOf('\n') > 0)
                    {
                        string replacedText = textFromData.Replace('\n', ' ');
                        if (beginDataW > Convert.ToDouble(datagridGraphics.MeasureString(replacedText, dataFontForColumnWidth).Width))
                        {
                            data[rowTemp][i] = replacedText;
                        }
                    }
                }

                // Unpadded width in measurement units; beginDataW is reset for the next column.
                columnWidths.Add(beginDataW);
                beginDataW = 0;
                
            }

            // Each column gets maxTextSize added. The sum of the padded widths is the table width
            // that gets converted.
            List<double> columnWidthsWithPadding = new List<double>();
            int newcWinscount = columnWidths.Count();
            for (int i = 0; i < newcWinscount; i++)
            {
                columnWidthsWithPadding.Add(columnWidths[i]+ maxTextSize);
            }
            double columnWidth4Display = columnWidthsWithPadding.Sum();

            // The total is converted from internal length units and rounded to one decimal place.
            double columnWidthMm = MyUnit.CovertFromAPI(document, UnitType.UT_Length, columnWidth4Display);

            double documentColumnWith = Math.Round(columnWidthMm, 1);

            List<double> rowHeights = new List<double>();

            // Each row's height is the tallest of its cells. The header uses twice the header text
            // size and ignores rowFactor; a header cell with a line break doubles that again.
            if (columns > 0)
            {
                for (int i = 0; i < rows; i++)
                {
                    List<double> rowData = new List<double>();
                    
                    for (int j = 0; j < columns; j++)
                    {
                        if (i == 0)
                        {
                            // A line break at index 0 would not count here, but WrapText never
                            // puts one there because it only splits at a space after index 0.
                            if (newData[i][j].IndexOf('\n') > 0)
                            {
                                rowData.Add(headerTextSize * 2 *2);
                            }
                            else {
                                rowData.Add(headerTextSize * 2);
                            }
                            
                        }
                        else if ( i == rows -1)
                        {
                            // Footer and body cells use text size times rowFactor, doubled only
                            // when the column allows wrapping and the cell still holds a line
                            // break after the joining step above.
                            if (formatingContent[j].wrapText)
                            {
                                if (data[i][j].IndexOf('\n') > 0)
                                {
                                    rowData.Add(footerTextSize * 2 * rowFactor);
                                }
                                else
                                {
                                    rowData.Add(footerTextSize * rowFactor);
                                }
                                
                            }
                            else
                            {
                                rowData.Add(footerTextSize * rowFactor);
                            }
                             
                        }
                        else
                        {
                            if (formatingContent[j].wrapText)
                            {
                                if (data[i][j].IndexOf('\n') > 0)
                                {
                                    rowData.Add(dataTextSize * 2 * rowFactor);
                                }
                                else
                                {
                                    rowData.Add(dataTextSize * rowFactor);
                                }

                            }
                            else
                            {
                                rowData.Add(dataTextSize * rowFactor);
                            }



                        }
                        

                    }
                    rowHeights.Add(rowData.Max());
                }

            }
            List<double> rowHeight4Display = new List<double>();

            // With divide set, only the header plus the first rowsNumber rows are kept for
            // display, so rowsNumber must be less than the row count. Without it the list stays
            // empty and the display height is 0.
            if (columns > 0 && divide)
            {
                for (int i = 0; i < (rowsNumber + 1); i++)
                {
                    rowHeight4Display.Add(rowHeights[i]);
                }
            }

            // The full table height is converted like the width but rounded to two decimal places.
            double rowHeightsSum = rowHeights.Sum();
            double rowHeightMm = MyUnit.CovertFromAPI(document, UnitType.UT_Length, rowHeightsSum);
            double documentHeight = Math.Round(rowHeightMm, 2);

            double rowHeight4DisplaySum = rowHeight4Display.Sum();
            double rowHeight4DisplayMm = MyUnit.CovertFromAPI(document, UnitType.UT_Length, rowHeight4DisplaySum);
            double documentHeight4Display = Math.Round(rowHeight4DisplayMm, 2);

            // Both the unpadded and the padded column widths are returned, along with the per-row
            // heights, the font values and the edited grid.
            return new TableDimensions(documentColumnWith, columnWidths, columnWidthsWithPadding, documentHeight, rowHeights, rowHeight4Display, documentHeight4Display, fontParameters, newData);

        }
        /// <summary>
        /// Splits text into two lines by replacing one space with '\n'. Text without a space after
        /// index 0, or already holding a line break, comes back unchanged.
        /// </summary>
        private static string WrapText(string text)
        {
            String result = String.Empty;
            int numberOfChatracters4Wrap = text.Length;
            // literMean is the midpoint, rounded up: 8 characters give 4, 7 give 4.
            int literMean = (int)Math.Ceiling((double)numberOfChatracters4Wrap / 2);
            
            int closestIndex = 0;
            int minDiff = Int32.MaxValue;
            if (text != null && text != "" && text.IndexOf(' ') > 0 && text.IndexOf('\n') < 0)
            {
                // The left scan keeps the last space at or before the midpoint, since its distance
                // literMean - i shrinks as i grows.
                for (int i = 0; i <= literMean; i++)
                {
                    if (text[i] == ' ')
                    {
                        int firstAfterMiddle = i;

                        int diff = literMean - firstAfterMiddle;

                        if (diff < minDiff)
                        {
                            minDiff = diff;
                            closestIndex = firstAfterMiddle;
                        }

                    }
                    
                }

                // The right scan looks at spaces from the midpoint to the end. It replaces the
                // left pick only when strictly closer, so a tie keeps the left space. For "ab cd
                // ef" (midpoint 4), the spaces at 2 and 5 lie 2 and 1 away, so index 5 is chosen.
                for (int i = numberOfChatracters4Wrap - 1; i >= literMean; i--)
                {
                    if (text[i] == ' ')
                    {
                        int firstAfterMiddle = i;

                        int diff = firstAfterMiddle - literMean;
                        
                        if (diff < minDiff)
                        {
                            minDiff = diff;
                            closestIndex = firstAfterMiddle;
                        }

                    }
                        
                    
                }
                // The chosen space is dropped and a line break takes its place: "ab cd ef" becomes
                // "ab cd" + '\n' + "ef".
                result = text.Substring(0, closestIndex) + '\n' + text.Substring(closestIndex + 1);



            } else
            {
                result = text;
            }

            
            return result;
        }
    

        
        
    }
    



}
