/*
 * Static helpers for the add-in's UI and Revit commands. SortDataNumeric and SetRowFilter each
 * come in two identical overloads, one per browser type: the first sorts grid data numerically
 * where possible, and the second filters rows by a tree-node path. The remaining helpers cover
 * prefix and number checks, document regeneration, message boxes titled with the component name,
 * localization, image fitting and linear interpolation. Most helpers wrap their work in try/catch,
 * log through DebugUtilities.WriteLine and return an empty or null default rather than throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using Autodesk.Revit.ApplicationServices;
using Ac.Mui;
using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class Utilities
    {
        /// <summary>
        /// True only when text begins with leftPart. Either argument being null gives false, and an
        /// empty leftPart matches any non-null text. Example: ("abc","ab") is true, while
        /// ("ab","abc") fails the length check.
        /// </summary>
        public static bool CompareByLeft(string text, string leftPart)
        {
            if (text == null | leftPart == null)
                return false;
            if (text.Length < leftPart.Length)
                return false;
            return text.Substring(0, leftPart.Length) == leftPart;
        }

        /// <summary>
        /// Accepts strings made only of digits, dots and commas, so "1,5" and "1.2.3" pass while
        /// "-5" or "1e3" fail. An empty string passes because the loop never runs.
        /// </summary>
        public static bool IsNumeric(string value)
        {


            char[] array = value.ToCharArray();
            foreach (char c in array)
            {
                if ((c < '0' || c > '9') & (c != '.') & (c != ','))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shallow copy: the new list holds the same string references. If enumeration throws, as
        /// with a null list, the error is logged and the items copied so far, possibly none, are
        /// returned.
        /// </summary>
        public static List<string> Clone(List<string> oldValue)
        {
            List<string> newValue = new List<string>();
            try
            {
                foreach (string s in oldValue)
                {
                    newValue.Add(s);
                }

            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" List<string> Clone(List<string> oldValue) ", ex);

            }
            return newValue;
        }

        /// <summary>
        /// Sorts e.Main by e.Fields and writes the sorted rows into e.Temporary. A field is ordered
        /// numerically when every non-null value looks numeric, and as text otherwise.
        /// </summary>
        public static void SortDataNumeric(ElementBrowser elementBrowser, BidBrowserSortDataEventArgs e)
        {
            string sort = "";
            // Each field gets a double helper column "tmpSort_<field>", rebuilt from scratch. Any
            // helper column left from an earlier call is dropped first, because adding a duplicate
            // column name throws.
            foreach (string f in e.Fields)
            {
                if (e.Main.Columns.Contains("tmpSort_" + f))
                {
                    e.Main.Columns.Remove("tmpSort_" + f);
                }
                DataColumn tmpCol = e.Main.Columns.Add("tmpSort_" + f, typeof(double));
                bool isnumeric = true;
                foreach (DataRow dr in e.Main.Rows)
                {
                    if (!(dr[f] is DBNull))
                        if (IsNumeric(dr[f].ToString()))
                        {
                            try
                            {
                                dr[tmpCol.ColumnName] = Convert.ToDouble(dr[f]);
                            }
                            catch { }
                        }
                        else
                        {
                            e.Main.Columns.Remove(tmpCol);
                            isnumeric = false;
                            break;
                        }
                }
                // Builds a comma-separated sort expression. Example: fields Width (all numeric)
                // and Mark (text) give ", tmpSort_Width, Mark", which the next step trims to
                // "tmpSort_Width, Mark".
                if (isnumeric)
                {
                    sort = sort + ", " + tmpCol.ColumnName;
                }
                else
                {
                    sort = sort + ", " + f;
                }
            }
            if (sort != "")
                sort = sort.Substring(2);
            DataView dv = e.Main.DefaultView;
            dv.Sort = sort;

            elementBrowser.bidBrowser.Sort = e.Fields;
            // Copies rows in sorted view order into e.Temporary, but only for columns both tables
            // share, so helper columns carry over only if e.Temporary has them. Each new row is
            // registered in e.NewOldRows mapped to itself. Helper columns stay in e.Main until the
            // next call rebuilds them.
            foreach (DataRowView oRow in dv)
            {
                DataRow newRow = e.Temporary.NewRow();
                foreach (DataColumn oColumn in e.Main.Columns)
                {
                    if (e.Temporary.Columns.Contains(oColumn.ColumnName))
                    {
                        newRow[oColumn.ColumnName] = oRow[oColumn.ColumnName];
                    }
                }
                e.Temporary.Rows.Add(newRow);
                e.NewOldRows.Add(newRow, newRow);
            }
            // Keeps the current grid column if it is one of the sort fields. Otherwise selection
            // moves to row 0 and the first sort field's column, and lookup failures, such as a
            // field with no grid column, are ignored.
            bool isFind = false;
            foreach (string s in e.Fields)
            {
                try
                {
                    DataGridViewColumn col = elementBrowser.bidBrowser.dataGridView.Columns[s];
                    if (col.Index == elementBrowser.bidBrowser.ColumnIndex)
                    {
                        isFind = true;
                        break;
                    }
                }
                catch { }
            }
            if (!isFind)
            {
                try
                {
                    elementBrowser.bidBrowser.RowIndex = 0;
                    elementBrowser.bidBrowser.ColumnIndex = elementBrowser.bidBrowser.dataGridView.Columns[e.Fields[0]].Index;

                }
                catch
                {
                }
            }
            System.GC.Collect();
        }


        /// <summary>
        /// Same steps as the ElementBrowser overload, for ElementBrowserModify2; a change to either
        /// overload must be repeated in the other to keep both browsers sorting alike.
        /// </summary>
        public static void SortDataNumeric(ElementBrowserModify2 elementBrowser, BidBrowserSortDataEventArgs e)
        {
            string sort = "";
            foreach (string f in e.Fields)
            {
                if (e.Main.Columns.Contains("tmpSort_" + f))
                {
                    e.Main.Columns.Remove("tmpSort_" + f);
                }
                DataColumn tmpCol = e.Main.Columns.Add("tmpSort_" + f, typeof(double));
                bool isnumeric = true;
                foreach (DataRow dr in e.Main.Rows)
                {
                    if (!(dr[f] is DBNull))
                        if (IsNumeric(dr[f].ToString()))
                        {
                            try
                            {
                                dr[tmpCol.ColumnName] = Convert.ToDouble(dr[f]);
                            }
                            catch { }
                        }
                        else
                        {
                            e.Main.Columns.Remove(tmpCol);
                            isnumeric = false;
                            break;
                        }
                }
                if (isnumeric)
                {
                    sort = sort + ", " + tmpCol.ColumnName;
                }
                else
                {
                    sort = sort + ", " + f;
                }
            }
            if (sort != "")
                sort = sort.Substring(2);
            DataView dv = e.Main.DefaultView;
            dv.Sort = sort;

            elementBrowser.bidBrowser.Sort = e.Fields;
            foreach (DataRowView oRow in dv)
            {
                DataRow newRow = e.Temporary.NewRow();
                foreach (DataColumn oColumn in e.Main.Columns)
                {
                    if (e.Temporary.Columns.Contains(oColumn.ColumnName))
                    {
                        newRow[oColumn.ColumnName] = oRow[oColumn.ColumnName];
                    }
                }
                e.Temporary.Rows.Add(newRow);
                e.NewOldRows.Add(newRow, newRow);
            }
            bool isFind = false;
            foreach (string s in e.Fields)
            {
                try
                {
                    DataGridViewColumn col = elementBrowser.bidBrowser.dataGridView.Columns[s];
                    if (col.Index == elementBrowser.bidBrowser.ColumnIndex)
                    {
                        isFind = true;
                        break;
                    }
                }
                catch { }
            }
            if (!isFind)
            {
                try
                {
                    elementBrowser.bidBrowser.RowIndex = 0;
                    elementBrowser.bidBrowser.ColumnIndex = elementBrowser.bidBrowser.dataGridView.Columns[e.Fields[0]].Index;

                }
                catch
                {
                }
            }
            System.GC.Collect();
        }


        /// <summary>
        /// Filters the browser by the tags of the selected node and its ancestors below the root.
        /// Selecting the root, or any exception, clears the row filter instead. Sort is cleared
        /// only when clearSelect is true, on both paths.
        /// </summary>
        public static void SetRowFilter(ElementBrowser elementBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<BidBrowserTreeViewTag> fields = new List<BidBrowserTreeViewTag>();
                SetRowFilter(node, ref fields);
                if (fields.Count != 0)
                {
                    elementBrowser.bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                    {
                        elementBrowser.bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch { }
            elementBrowser.bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                elementBrowser.bidBrowser.Sort.Clear();
            }
        }
        /// <summary>
        /// Same logic as the ElementBrowser overload, for ElementBrowserModify2.
        /// </summary>
        public static void SetRowFilter(ElementBrowserModify2 elementBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<BidBrowserTreeViewTag> fields = new List<BidBrowserTreeViewTag>();
                SetRowFilter(node, ref fields);
                if (fields.Count != 0)
                {
                    elementBrowser.bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                    {
                        elementBrowser.bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch { }
            elementBrowser.bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                elementBrowser.bidBrowser.Sort.Clear();
            }
        }
        /// <summary>
        /// Recursively adds the node's Tag and then each ancestor's, leaf first, stopping before
        /// the root, whose Parent is null. Example: for root &gt; A &gt; B, selecting B yields [B's
        /// tag, A's tag]. A tag of another type is added as null by the as cast.
        /// </summary>
        private static void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null) return;
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }


        /// <summary>
        /// Starts the given target through Process.Start; any failure is ignored without logging.
        /// </summary>
        public static void OpenHelpUrl(String url)
        {
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the form modally, blocking until it closes; errors are ignored.
        /// </summary>
        public static void OpenHelpForm(Form helpForm)
        {
            try
            {
                helpForm.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Regeneration failures are logged rather than thrown to the caller.
        /// </summary>
        public static void RegenerateDocument(Document document)
        {
            try
            {
                document.Regenerate();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
        }
        public static void RegenerateDocument(ExternalCommandData commandData)
        {
            RegenerateDocument(commandData.Application.ActiveUIDocument.Document);
        }

        /// <summary>
        /// RegenerateDocument catches its own errors, so the active view is still refreshed after a
        /// failed regeneration.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(UIDocument document)
        {
            try
            {
                RegenerateDocument(document.Document);
                document.RefreshActiveView();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" RegenerateWithRefreshActiveView(UIDocument document)  ", ex);
            }
        }

        /// <summary>
        /// Hides the progress display first, then shows a warning box titled with the component
        /// display name; failures are logged.
        /// </summary>
        public static void ShowText(string text)
        {
            try
            {
                Ac.Gui.Forms.Progress.Hide();
                MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowText(string text)  ", ex);
            }
        }

        /// <summary>
        /// Like ShowText but with an error icon, and the progress display is left as it is.
        /// </summary>
        public static void ShowTextError(string text)
        {
            try
            {
                MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ShowTextError(string text)  ", ex);
            }
        }


        /// <summary>
        /// (xo,yo) - (x1,y1)
        /// Найти y при x
        /// </summary>
        /// <param name="x0"></param>
        /// <param name="y0"></param>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double InterpolateLinear(double x0, double y0, double x1, double y1, double x)
        {
            // Two-point Lagrange form of the line through (x0,y0) and (x1,y1); an x outside that
            // interval extrapolates. Example: (0,0)-(10,100) at x=2.5 gives 0 + 100·2.5/10 = 25.
            // Equal x0 and x1 divide by zero.
            return y0 * (x - x1) / (x0 - x1) + y1 * (x - x0) / (x1 - x0);
        }


        /// <summary>
        /// Подогнать изображение под размер (для больших картинок, чтобы не висел перед каждым запуском)
        /// </summary>
        /// <param name="image"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="backgroundColor"></param>
        /// <returns></returns>
        public static Bitmap ScaleAndCenterImageToFit(Bitmap image, int width, int height, System.Drawing.Color backgroundColor)
        {
            // Returns the input bitmap itself when it already has the target size; otherwise it
            // returns a new bitmap of exactly width by height.
            Bitmap result = image;
            if (image.Width != width || image.Height != height)
            {
                // Scale only shrinks: it stays 1 for a dimension that already fits, so smaller
                // images are centered at their own size. Example: 400×200 into 100×100 takes
                // min(0.25, 0.5) = 0.25 and draws 100×50 at (0, 25).
                double scale = 1;
                if (image.Width > width)
                {
                    scale = width / (double)image.Width;
                }
                if (image.Height > height)
                {
                    scale = Math.Min(scale, height / (double)image.Height);
                }
                int scaledWidth = Convert.ToInt32(image.Width * scale);
                int scaledHeight = Convert.ToInt32(image.Height * scale);
                int xPosition = Convert.ToInt32((double)width / 2 - (double)scaledWidth / 2);
                int yPosition = Convert.ToInt32((double)height / 2 - (double)scaledHeight / 2);

                // Create a new image of the right size
                result = new Bitmap(width, height);
                Graphics g = Graphics.FromImage(result);
                // With a transparent background nothing is filled, so the margins keep the new
                // bitmap's initial pixels.
                if (backgroundColor != System.Drawing.Color.Transparent)
                {
                    SolidBrush background = new SolidBrush(backgroundColor);
                    g.FillRectangle(background, 0, 0, width, height);
                }
                g.DrawImage(image, xPosition, yPosition, scaledWidth, scaledHeight);
                g.Save();
            }

            return result;
        }



        /// <summary>
        /// Получить текст сообщения из ресрусов по его коду
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static String GetMessageText(String code)
        {
            try
            {
                // On failure the error is logged and an empty string is returned.
                return (Localization.GetString(code));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMessageText(string code)  ", ex);
            }
            return String.Empty;
        }

        /// <summary>
        /// Подставить значения в текст сообщения
        /// </summary>
        /// <param name="text"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static String FormatText(String text, String[] args)
        {
            try
            {
                // args fill the {0}, {1} placeholders. A placeholder beyond the array or a
                // malformed format is logged and yields an empty string.
                return (string.Format(text, args));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" FormatText(string text, string[] args)  ", ex);
            }
            return String.Empty;
        }

        public static string GetLabelFor(Document document, BuiltInCategory category)
        {
            try
            {
                // If GetCategory returns null, reading Name throws and is caught, so this method
                // returns null.
                Category cat = GetCategory(document, category);

                return (cat.Name);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLabelFor(Document document, BuiltInCategory category)  ", ex);
            }
            return null;
        }
        public static Category GetCategory(Document document, BuiltInCategory category)
        {
            try
            {
                // Errors are logged and null is returned.
                return (document.Settings.Categories.get_Item(category));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCategory(Document document, BuiltInCategory category)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Перевести контекстное меню
        /// </summary>
        /// <param name="contextMenuStrip"></param>
        public static void Translate(ContextMenuStrip contextMenuStrip)
        {
            try
            {
                // Translates only top-level items, each looked up by its Name. An item keeps its
                // text when the localized string starts with "$(". A string shorter than two
                // characters makes Substring throw, which is caught per item, so that item also
                // keeps its text.
                foreach (ToolStripItem item in contextMenuStrip.Items)
                {
                    try
                    {
                        string changeText = Localization.GetString(item.Name);
                        if (changeText.Substring(0, 2) != "$(")
                        {
                            item.Text = changeText;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }

        }


        /// <summary>
        /// Путь к папке с установленными библиотеками
        /// </summary>
        /// <param name="document"></param>
        /// <param name="installedComponentLibraryLocation"></param>
        /// <returns></returns>
        public static string GetLibraryLocation(Document document, string installedComponentLibraryLocation)
        {
            string libraryLocation = string.Empty;


            string appName = string.Empty;
            // The library folder is chosen by the document's display unit system; any other value
            // leaves appName empty, so the result is the install location itself.
            DisplayUnit dut = document.DisplayUnitSystem;

            switch (dut)
            {
                case DisplayUnit.METRIC:
                    appName = "Metric Library";
                    break;
                case DisplayUnit.IMPERIAL:
                    appName = "Imperial Library";
                    break;
            }

            // The result always ends with a backslash. Example: metric units give
            // "<location>\Metric Library\".
            libraryLocation = System.IO.Path.Combine(installedComponentLibraryLocation, appName) + "\\";
            return libraryLocation;
        }

        /// <summary>
        /// Перенести последнее значение словаря под заданный ключ
        /// </summary>
        /// <param name="dictionary"></param>
        ///<param name="lastKey">Уникальный идентификатор для последнего элемента</param>
        public static void SetLastKey(ref Dictionary<int, double> dictionary, int lastKey)
        {
            try
            {
                // Last() takes the final entry in the dictionary's enumeration order, removes its
                // key and re-adds its value under lastKey. If lastKey is that same key, the entry
                // is simply re-added. If lastKey is another existing key, Add throws after the
                // removal, the error is logged and the value is not restored.
                if (dictionary != null && dictionary.Count > 0)
                {
                    KeyValuePair<int, double> pair = dictionary.Last();
                    double maxvalue = pair.Value;
                    dictionary.Remove(pair.Key);
                    dictionary.Add(lastKey, maxvalue);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Проверяем, что запущен Revit MEP
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public static bool IsApplicationMepSupported(Autodesk.Revit.ApplicationServices.Application application)
        {
            // True only when the running product reports the MEP product type.
            if (application.Product == ProductType.MEP) return true;
            return false;
        }
    }
}
