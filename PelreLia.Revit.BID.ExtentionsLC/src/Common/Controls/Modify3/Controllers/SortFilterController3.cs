/*
 * Turns a tree-node selection into a row filter on an IBidBrowserSort, and stores and manages
 * saved sort/filter configurations as XML files under a per-application subfolder. The tags of the
 * selected node's ancestors are collected, converted by DataSetUtilities.GetKeyValueList4RowFilter
 * and assigned to the sort object. Serialize snapshots Sort, RowFilter and RowFilterGrid into a
 * SortFilterSerialization2. Rename and Delete use the same folder/category/name layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Controllers
{

    public class SortFilterController3
    {
        public bool FromSelection;

        /// <summary>
        /// The constructor always overwrites this, so the path root is whatever the caller passes.
        /// </summary>
        private string _appSubFolder = "SFS";
        public SortFilterController3(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }
        public void SetRowFilter(IBidBrowserSort bidBrowserSort, TreeNode node)
        {
            SetRowFilter(bidBrowserSort, node, true);
        }
        /// <summary>
        /// RowFilter is cleared when no tags are collected, as when the root is selected, or when
        /// anything fails. clearSelect also empties Sort in every outcome.
        /// </summary>
        public void SetRowFilter(IBidBrowserSort bidBrowserSort, TreeNode node, bool clearSelect)
        {
            try
            {
                var fields = new List<BidBrowserTreeViewTag>();
                SetRowFilter(node, ref fields);
                if (fields.Count > 0)
                {
                    bidBrowserSort.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);
                    if (clearSelect)
                        bidBrowserSort.Sort.Clear();
                }
                else
                {
                    bidBrowserSort.RowFilter.Clear();
                    if (clearSelect)
                        bidBrowserSort.Sort.Clear();
                }
            }
            catch
            {
                bidBrowserSort.RowFilter.Clear();
                if (clearSelect)
                    bidBrowserSort.Sort.Clear();
            }
        }
        
        /// <summary>
        /// Walks from the node up to, but not including, the root. For example, selecting Root &gt;
        /// Walls &gt; Level 1 gives [Level 1 tag, Walls tag]. Tags that are not
        /// BidBrowserTreeViewTag are added as null.
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            if (node.Parent == null)
                return;
            //필터에 대상 자식 필드 추가 하기
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        public void Serialize(string categoryName, string serializationName, IBidBrowserSort bidBrowserSort)
        {
            var sort = new SortFilterSerialization2();
            sort.Sort = bidBrowserSort.Sort;
            sort.RowFilter = bidBrowserSort.RowFilter;
            sort.RowFilterGrid = bidBrowserSort.RowFilterGrid;
            // No ".xml" is appended here, unlike in Rename and Delete, so serializationName is
            // used as given. The lists are assigned by reference into the snapshot.
            var fileName = Path.Combine(_appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(sort, fileName);
        }
        
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            IBidBrowserSort sort = sender as IBidBrowserSort;
            // Only the first object of the event is used, and it must be a TreeNode.
            var node = e.Objects[0] as TreeNode;
            SetRowFilter(sort, node);
        }

        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                string currentFileName = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string newFileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.RenameFile(currentFileName, newFileName);
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" aaaa  ", ex); }
        }
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string currentFileName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                // Failures are logged and swallowed, so the caller gets no signal.
                ApplicationData.GetFileName(currentFileName, true);
            }
            catch (Exception ex) { DebugUtilities.WriteLine(" aaaa  ", ex); }
        }
    }
}
