/*
 * Drives the row filter and sort of a BidBrowserModify2 and stores them as XML under
 * subfolder/category/name through ApplicationData. A tree-node click becomes a row filter built
 * from the tags of the node and its ancestors, excluding the root. Serialize stores the browser's
 * Sort, RowFilter and RowFilterGrid. SetSortAndFilter reads them back through Deserialize, assigns
 * them to the browser and then refreshes its UI data. Rename and Delete act on the same folder
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using System.IO;
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class SortFilterControllerOpenings
    {
        public bool FromSelection;
        /// <summary>
        /// The constructor replaces this default with its argument.
        /// </summary>
        private string _appSubFolder = "SFS";

        public SortFilterControllerOpenings(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }

        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            SetRowFilter(bidBrowser, node, true);
        }

        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<TreeViewTag> fields = new List<TreeViewTag>();
                // Collects tags starting at the clicked node and moving up. For Root > A > B,
                // clicking B yields [B's tag, A's tag].
                SetRowFilter(node, ref fields);

                // A click on the root gives no fields, which falls through to clearing the filter.
                if (fields.Count != 0)
                {
                    bidBrowser.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                    {
                        bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch { ;}

            bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                bidBrowser.Sort.Clear();
            }
        }

        private void SetRowFilter(TreeNode node, ref List<TreeViewTag> fields)
        {
            // The root node is never added, and recursion stops there.
            if (node.Parent == null) { return; }

            // The tag is cast with `as`, so a tag of another type adds a null entry.
            fields.Add(node.Tag as TreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
            SortFilterSerialization2 sortFilterSerialization = new SortFilterSerialization2();
            sortFilterSerialization.Sort = bidBrowser.Sort;
            sortFilterSerialization.RowFilter = bidBrowser.RowFilter;
            sortFilterSerialization.RowFilterGrid = bidBrowser.RowFilterGrid;

            // Serialize and Deserialize use the name as given, while Rename and Delete append
            // ".xml" to it.
            string path = System.IO.Path.Combine(_appSubFolder, categoryName, serializationName);

            ApplicationData.SerializeXml(sortFilterSerialization, path);
        }

        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            try
            {
                string filePath = System.IO.Path.Combine(_appSubFolder, categoryName, serializationName);
                // Returns null if reading fails or the stored object is not a
                // SortFilterSerialization2.
                return ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), filePath) as SortFilterSerialization2;
            }
            catch (Exception e) { DebugUtilities.WriteLine(" aaaa  ", e); }
            return null;
        }

        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                // Acts only when exactly one category name is given; otherwise nothing happens.
                if (categoryNames.Count == 1)
                {
                    string categoryName = categoryNames.FirstOrDefault();
                    SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
                }
            }
            catch (Exception e) { DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", e); }
        }

        public void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
        {
            try
            {
                SortFilterSerialization2 sortFilterSerialization = Deserialize(categoryName, serializationName);
                if (sortFilterSerialization != null)
                {
                    // All three settings are assigned before CollectUiData and then SetUiData run.
                    bidBrowser.Sort = sortFilterSerialization.Sort;
                    bidBrowser.RowFilter = sortFilterSerialization.RowFilter;
                    bidBrowser.RowFilterGrid = sortFilterSerialization.RowFilterGrid;
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch (Exception e) { DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", e); }
        }

        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            BidBrowserModify2 bidBrowser = sender as BidBrowserModify2;
            // Reads only the first object of the event arguments and expects it to be a TreeNode.
            TreeNode node = e.Objects[0] as TreeNode;
            SetRowFilter(bidBrowser, node);
        }

        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                string oldFilePath = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string newFilePath = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.RenameFile(oldFilePath, newFilePath);
            }
            catch (Exception e) { DebugUtilities.WriteLine(" aaaa  ", e); }
        }


        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string filePath = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                // The file is removed by calling ApplicationData.GetFileName with true; the
                // returned value is discarded.
                ApplicationData.GetFileName(filePath, true);
            }
            catch (Exception e) { DebugUtilities.WriteLine(" aaaa  ", e); }
        }
    }
}
