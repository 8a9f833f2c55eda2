using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Persistence;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping
{
    /// <summary>
    /// Stores, in the project information element, the member element ids of every virtual grid
    /// group and group of placed elements, keyed by the group id, with the id of the reference
    /// plane made for the group (-1 when it has none).
    /// </summary>
    public class GroupProjectInfoPersistence : ProjectInfoPersistence
    {
        public static string GroupProjectInfoPersistence_SchemaName = "GroupProjectInfoDataSchema";
        public static string GroupProjectInfoPersistence_FieldName = "GroupInfoDataField";
        public static string GroupProjectInfoPersistence_Documentation = "Schema for virtual grid groups and their member elements";
        // NOTE: please keep the GUID stable.
        public static string GroupProjectInfoPersistence_GUID = "3F1C8E52-7B4D-4E0A-9C61-2D5A8B7E4F13";

        private static string _referencePlane_FieldName = "ReferencePlaneId";

        public static GroupProjectInfoPersistence Init(Document document, bool initNewOnFailure = false)
        {
            try
            {
                var project = new GroupProjectInfoPersistence();

                project.InitData(
                    document,
                    GroupProjectInfoPersistence_SchemaName,
                    new Guid(GroupProjectInfoPersistence_GUID),
                    GroupProjectInfoPersistence_FieldName,
                    GroupProjectInfoPersistence_Documentation);

                if (!project._dataTable.Columns.Contains(_referencePlane_FieldName))
                    project._dataTable.Columns.Add(_referencePlane_FieldName, typeof(string));

                return project;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GroupProjectInfoPersistence.Init  ", e);
            }

            if (initNewOnFailure)
                return new GroupProjectInfoPersistence();

            return null;
        }

        /// <summary>
        /// Replaces the member ids (and the reference plane id) stored under the group id.
        /// </summary>
        public void SetGroupIds(string groupId, List<int> elementIds, int referencePlaneId = -1)
        {
            if (_dataTable == null || string.IsNullOrEmpty(groupId))
                return;

            DataView dv = GetDataView(groupId);
            if (dv == null)
                return;

            string ids = string.Join(",", elementIds ?? new List<int>());
            if (dv.Count == 0)
                _dataTable.Rows.Add(groupId, ids, referencePlaneId.ToString());
            else
            {
                dv[0][Value_FieldName] = ids;
                dv[0][_referencePlane_FieldName] = referencePlaneId.ToString();
            }
        }

        /// <summary>
        /// The member ids stored under the group id; null when the group is not stored.
        /// </summary>
        public List<int> GetGroupIds(string groupId)
        {
            if (_dataTable == null || string.IsNullOrEmpty(groupId))
                return null;

            foreach (DataRow row in _dataTable.Rows)
            {
                if (row[Code_FieldName].ToString() == groupId)
                    return ParseIds(row[Value_FieldName].ToString());
            }
            return null;
        }

        /// <summary>
        /// Every stored group: its id, its member ids (Item1) and its reference plane id (Item2).
        /// </summary>
        public Dictionary<string, Tuple<List<int>, int>> GetAllGroups()
        {
            var groups = new Dictionary<string, Tuple<List<int>, int>>();
            if (_dataTable == null)
                return groups;

            foreach (DataRow row in _dataTable.Rows)
            {
                string groupId = row[Code_FieldName].ToString();
                if (string.IsNullOrEmpty(groupId) || groups.ContainsKey(groupId))
                    continue;

                int referencePlaneId;
                if (!int.TryParse(row[_referencePlane_FieldName].ToString(), out referencePlaneId))
                    referencePlaneId = ElementId.InvalidElementId.IntegerValue;

                groups.Add(groupId, new Tuple<List<int>, int>(ParseIds(row[Value_FieldName].ToString()), referencePlaneId));
            }
            return groups;
        }

        private static List<int> ParseIds(string ids)
        {
            int id;
            return (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(s => int.TryParse(s, out id))
                .Select(int.Parse).ToList();
        }
    }
}
