/*
 * Turns a tree-node path into a row filter for the grid and stores or restores a grid's sort and
 * filters as XML. Relative locations are built as sub-folder, category, name, under AppSubFolder.
 * SetSortAndFilter loads one of these files and pushes its values into the browser. Rename and
 * Delete address the same files with ".xml" appended. Most operations catch exceptions and log
 * them instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class SortFilterController2
    {
        #region fields
        public string AppSubFolder { get { return _appSubFolder; } set { _appSubFolder = value; } }
        /// <summary>
        /// The only constructor overwrites this field with its argument, so the initializer value
        /// is always replaced.
        /// </summary>
        private string _appSubFolder = "SFS";
        public bool FromSelection = false;

        #endregion


        public SortFilterController2(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            SetRowFilter(bidBrowser, node, true);
        }
        /// <summary>
        /// Collects one tag per node from the given node up to, but not including, the root, leaf
        /// first. For a root→A→B path this gives B's tag, then A's. A non-empty list becomes the
        /// row filter and the method returns early. Sort is cleared only when clearSelect is true,
        /// on either path.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect )
        {
            try
            {
                List<BidBrowserTreeViewTag> bidBrowserTreeViewTags = new List<BidBrowserTreeViewTag>();

                SetRowFilter(node, ref bidBrowserTreeViewTags);

                if (bidBrowserTreeViewTags.Count > 0)
                {
                    bidBrowser.RowFilter = Utilities.DataSetUtilities.GetKeyValueList4RowFilter(bidBrowserTreeViewTags);
                    if (clearSelect)
                    {
                        bidBrowser.Sort.Clear();
                    }
                    return;
                }
            }
            catch { }
            
            // Reached when the node is a root, which yields no tags, or when building the filter
            // threw. Either way the filter is cleared.
            bidBrowser.RowFilter.Clear();
            if (clearSelect)
            {
                bidBrowser.Sort.Clear();
            }
            
         }
        /// <summary>
        /// The recursion stops at the node with no parent, so the root's tag is never added. A Tag
        /// that is not a BidBrowserTreeViewTag is added as null.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
            {
                return;
            }
            else
            {
                fields.Add(node.Tag as BidBrowserTreeViewTag);
                SetRowFilter(node.Parent, ref fields);
            }
         }
        /// <summary>
        /// Saves the browser's Sort, RowFilter and RowFilterGrid under sub-folder/category/name. No
        /// extension is added here, unlike in Rename and Delete.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
                SortFilterSerialization2 bidBrowserSortFilter = new SortFilterSerialization2();
                bidBrowserSortFilter.Sort = bidBrowser.Sort;
                bidBrowserSortFilter.RowFilter = bidBrowser.RowFilter;
                bidBrowserSortFilter.RowFilterGrid = bidBrowser.RowFilterGrid;
                string SFSFolder = Path.Combine(_appSubFolder, categoryName, serializationName);
                Utilities.ApplicationData.SerializeXml(bidBrowserSortFilter, SFSFolder);

        }
        /// <summary>
        /// Same as the other overload, but the caller's full path is used as given, without
        /// AppSubFolder.
        /// </summary>
        public void Serialize(string fullPath, BidBrowserModify2 bidBrowser)
        {
            SortFilterSerialization2 bidBrowserSortFilter = new SortFilterSerialization2();
            bidBrowserSortFilter.Sort = bidBrowser.Sort;
            bidBrowserSortFilter.RowFilter = bidBrowser.RowFilter;
            bidBrowserSortFilter.RowFilterGrid = bidBrowser.RowFilterGrid;
            Utilities.ApplicationData.SerializeXmlWithPath(bidBrowserSortFilter, fullPath);

        }
        /// <summary>
        /// Returns null if reading throws or if the result is not a SortFilterSerialization2, so
        /// callers must check for null.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            try
            {
                string configPath = Path.Combine(_appSubFolder, categoryName, serializationName);

                return Utilities.ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), configPath) as SortFilterSerialization2;
            }
            catch (Exception e) 
            { 
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        public SortFilterSerialization2 Deserialize(string sfsPath)
        {
            try
            {
                return Utilities.ApplicationData.DeserializeXml(typeof(SortFilterSerialization2), sfsPath) as SortFilterSerialization2;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
        /// <summary>
        /// Acts only when exactly one category name is given; zero or several do nothing. A null
        /// set throws inside the try and is logged.
        /// </summary>
        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {
                    string categoryName = categoryNames.FirstOrDefault();
                    SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
                }
            }
            catch(Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", e);
            }
         }
        /// <summary>
        /// A missing or unreadable file leaves the browser unchanged. CollectUiData and SetUiData
        /// run only after all three values are assigned.
        /// </summary>
        public virtual void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
        {
            try
            {
                SortFilterSerialization2 bidBrowserSortFilter = Deserialize(categoryName, serializationName);

                if (bidBrowserSortFilter != null)
                {
                    bidBrowser.Sort = bidBrowserSortFilter.Sort;
                    bidBrowser.RowFilter = bidBrowserSortFilter.RowFilter;
                    bidBrowser.RowFilterGrid = bidBrowserSortFilter.RowFilterGrid;
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch(Exception e)
            {
                DebugUtilities.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", e);
            }

        }

        /// <summary>
        /// Both names get ".xml" and the same sub-folder/category prefix. A failure is logged, and
        /// the old file name stays in use.
        /// </summary>
        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                string oldPath = Path.Combine(_appSubFolder,categoryName, oldConfigName+ ".xml");
                string newPath = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");


                Utilities.ApplicationData.RenameFile(oldPath, newPath);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

        }
        /// <summary>
        /// Builds the same sub-folder/category/name.xml path as Rename and passes it to
        /// ApplicationData.GetFileName with true. Errors are logged, not thrown.
        /// </summary>
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string path = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                Utilities.ApplicationData.GetFileName(path, true);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }

        }
        /// <summary>
        /// The event's Objects must hold at least one entry; the first is taken as the tree node.
        /// Sort is always cleared through the two-argument overload.
        /// </summary>
        public void SetRowFilter(object sender, Common.EventHandlers.ListOfObjectsEventArgs e)
        {
            BidBrowserModify2 b = sender as BidBrowserModify2;
            TreeNode node = (e).Objects[0] as TreeNode;
            SetRowFilter(b, node);

        }
    }
}
