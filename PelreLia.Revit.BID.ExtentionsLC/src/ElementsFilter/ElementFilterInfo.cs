/*
 * Holds element-filter criteria as 26 properties, 24 strings and two int category ids, and turns
 * the string ones that are set into a DataTable row-filter expression. An instance can be filled
 * by reflection from a DataRow whose column names match property names, and it can be cloned,
 * compared and hashed. GetRowFilter walks the string properties, hands each non-null value to
 * DataSetUtilities.GetString4RowFilter and joins the terms with AND. Clone, IsEmpty and Equals
 * each list properties by hand, so a new property must be added to each of them to take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Data;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter
{
    public class ElementFilterInfo : IEquatable<ElementFilterInfo>, ICloneable
    {
        public ElementFilterInfo() { }
        /// <summary>
        /// Matches column names to public property names exactly, including case: a column "Type"
        /// fills the Type property (stored in _ObjectType) and "Id" fills Id. Unmatched columns are
        /// ignored, and unmatched properties keep their defaults.
        /// </summary>
        public ElementFilterInfo(DataRow row)
        {
            PropertyInfo[] properties = this.GetType().GetProperties();
            // propertyNames is a deferred query, so it is evaluated again for each column it is
            // tested against.
            IEnumerable<string> propertyNames = from p in properties select p.Name;
            foreach (DataColumn column in row.Table.Columns)
            {
                if (propertyNames.Contains(column.ColumnName))
                {
                    // DBNull becomes an empty string, which still counts as a set value and still
                    // yields a filter term, since only null is skipped. DBNull leaves an int property
                    // at Int32.MinValue. A non-string cell set on a string property, or on one of the
                    // int properties, throws.
                    PropertyInfo property = this.GetType().GetProperty(column.ColumnName);
                    if (row[column.ColumnName] is System.DBNull && property.PropertyType == typeof(int))
                        continue;
                    property.SetValue(this, (row[column.ColumnName] is System.DBNull) ? string.Empty : row[column.ColumnName], null);
                }
            }

        }
        private string _Document;
        public string Document
        {
            get { return _Document; }
            set { _Document = value; }
        }


        /// <summary>
        /// Stays Int32.MinValue unless a row or caller sets it. Neither int property takes part in
        /// GetRowFilter or IsEmpty, which look at strings only.
        /// </summary>
        private int _HostCategoryId = Int32.MinValue;
        public int HostCategoryId
        {
            get { return _HostCategoryId; }
            set
            {
                _HostCategoryId = value;
            }
        }

        /// <summary>
        /// Appended to the row-filter text in GetHashCode.
        /// </summary>
        private int _CategoryId = Int32.MinValue;
        public int CategoryId
        {
            get { return _CategoryId; }
            set
            {
                _CategoryId = value;
            }
        }

        private string _Phase;
        public string Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        private string _Level;
        public string Level
        {
            get { return _Level; }
            set { _Level = value; }
        }

        private string _Department;
        public string Department
        {
            get { return _Department; }
            set { _Department = value; }
        }

        private string _RoomName;
        public string RoomName
        {
            get { return _RoomName; }
            set { _RoomName = value; }
        }

        private string _Category;
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        private string _Family;
        public string Family
        {
            get { return _Family; }
            set { _Family = value; }
        }

        private string _ObjectType;
        /// <summary>
        /// Exposed as Type, so a DataRow column must be named "Type" to fill it, and the row-filter
        /// term is built under the name Type.
        /// </summary>
        public string Type
        {
            get { return _ObjectType; }
            set { _ObjectType = value; }
        }

        private string _RoomNumber;
        public string RoomNumber
        {
            get { return _RoomNumber; }
            set { _RoomNumber = value; }
        }

        private string _SpaceName;
        public string SpaceName
        {
            get { return this._SpaceName; }
            set { _SpaceName = value; }
        }

        private string _SpaceNumber;
        public string SpaceNumber
        {
            get { return this._SpaceNumber; }
            set { this._SpaceNumber = value; }
        }

        private string _Functionality;
        public string Functionality
        {
            get { return _Functionality; }
            set { _Functionality = value; }
        }

        private string _HostType;
        public string HostType { get { return _HostType; } set { _HostType = value; } }
        
        private string _HostFamily;
        public string HostFamily { get { return _HostFamily; } set { _HostFamily = value; } }
        
        private string _Mark;
        public string Mark { get { return _Mark; } set { _Mark = value; } }

        private string _SystemType;
        public string SystemType
        {
            get { return this._SystemType; }
            set { this._SystemType = value; }
        }

        private string _SystemName;
        public string SystemName
        {
            get { return this._SystemName; }
            set { this._SystemName = value; }
        }

        private string _LevelSection;
        public string LevelSection
        {
            get { return this._LevelSection; }
            set { this._LevelSection = value; }
        }

        private string _HostId;
        /// <summary>
        /// Exposed as HostID, so row columns and filter terms use that name.
        /// </summary>
        public string HostID
        {
            get { return _HostId; }
            set { _HostId = value; }
        }

        private string _HostMark;
        public string HostMark { get { return _HostMark; } set { _HostMark = value; } }

        private string _ElementId;
        /// <summary>
        /// Exposed as Id, and its filter term is built under that name.
        /// </summary>
        public string Id
        {
            get { return _ElementId; }
            set { _ElementId = value; }
        }

        private string _ZoneName;
        public string ZoneName
        {
            get { return this._ZoneName; }
            set { _ZoneName = value; }
        }

        private string _BID_Keynote;
        public string BID_Keynote { get { return _BID_Keynote; } set { _BID_Keynote = value; } }

        private string _BID_Phase;
        public string BID_Phase { get { return _BID_Phase; } set { _BID_Phase = value; } }

        #region ICloneable Members

        /// <summary>
        /// IClonable_Clone and the explicit ICloneable.Clone both end in the typed Clone, so all
        /// three return the same kind of copy.
        /// </summary>
        public object IClonable_Clone()
        {
            return this.Clone();
        }

        object ICloneable.Clone()
        {
            return this.IClonable_Clone();
        }

        public ElementFilterInfo Clone()
        {
            // Copies all 26 properties one by one. Each is a string or an int, so the copy shares
            // nothing mutable with the source.
            ElementFilterInfo info = new ElementFilterInfo();
            info.Category = this.Category;
            info.Department = this.Department;
            info.Type = this.Type;
            info.Level = this.Level;
            info.Phase = this.Phase;
            info.RoomName = this.RoomName;
            info.Family = this.Family;
            info.RoomNumber = this.RoomNumber;
            info.SpaceName = this.SpaceName;
            info.Id = this.Id;
            info.ZoneName = this.ZoneName;
            info.SpaceNumber = this.SpaceNumber;
            info.Functionality = this.Functionality;
            info.HostFamily = this.HostFamily;
            info.HostType = this.HostType;
            info.Document = this.Document;
            info.HostCategoryId = this.HostCategoryId;
            info.CategoryId = this.CategoryId;
            info.Mark = this.Mark;
            info.SystemType = SystemType;
            info.SystemName = SystemName;
            info.LevelSection = LevelSection;
            info.HostID = HostID;
            info.HostMark = HostMark;
            info.BID_Keynote = BID_Keynote;
            info.BID_Phase = BID_Phase;
            return info;
        }

        #endregion
        public bool IsEmpty()
        {
            // True when every string property is null or "", and the two int ids are ignored, so
            // an instance with only CategoryId set counts as empty. A DBNull cell read by the row
            // constructor leaves "", which counts as empty here, although GetRowFilter still emits
            // a term for it.
            return
                string.IsNullOrEmpty(this.Phase) &&
                string.IsNullOrEmpty(this.Level) &&
                string.IsNullOrEmpty(this.Department) &&
                string.IsNullOrEmpty(this.RoomName) &&
                string.IsNullOrEmpty(this.Category) &&
                string.IsNullOrEmpty(this.Type) &&
                string.IsNullOrEmpty(this.Family) &&
                string.IsNullOrEmpty(this.SpaceName) &&
                string.IsNullOrEmpty(this.RoomNumber) &&
                string.IsNullOrEmpty(this.Id) &&
                string.IsNullOrEmpty(this.ZoneName) &&
                string.IsNullOrEmpty(this.SpaceNumber) &&
                string.IsNullOrEmpty(this.Functionality) &&
                string.IsNullOrEmpty(this.HostType) &&
                string.IsNullOrEmpty(this.HostFamily) &&
                string.IsNullOrEmpty(this.Document) &&
                string.IsNullOrEmpty(this.Mark) &&
                string.IsNullOrEmpty(this.SystemType) &&
                string.IsNullOrEmpty(this.SystemName) &&
                string.IsNullOrEmpty(this.LevelSection) &&
                string.IsNullOrEmpty(HostID) &&
                string.IsNullOrEmpty(HostFamily) &&
                string.IsNullOrEmpty(HostType) &&
                string.IsNullOrEmpty(HostMark) &&
                string.IsNullOrEmpty(BID_Keynote) &&
                string.IsNullOrEmpty(BID_Phase)
                ;
        }

        public override int GetHashCode()
        {
            // Hashes the text from the parameterless GetRowFilter over all string properties, with
            // CategoryId appended. For example, an empty filter with CategoryId 5 hashes the
            // string "5". The filter string is rebuilt on every call.
            return (this.GetRowFilter() + this.CategoryId).GetHashCode();
        }

        /// <summary>
        /// Determines whether the two objects of type <see cref="PelreLia.Revit.BID.ExtentionsLC.ElementsFilter.ElementFilterInfo"/> are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null or any other type gives false without throwing.
            ElementFilterInfo efi = obj as ElementFilterInfo;
            if (efi != null)
                return this.Equals(efi);
            return false;
        }

        #region IEquatable<ElementFilterInfo> Members

        /// <summary>
        /// Determines whether the two objects of type <see cref="PelreLia.Revit.BID.ExtentionsLC.ElementsFilter.ElementFilterInfo"/> are equal.
        /// </summary>
        public bool Equals(ElementFilterInfo other)
        {
            // Compares each string with ordinal ==, so null and "" differ, and compares
            // HostCategoryId by value. Passing null throws NullReferenceException on the first
            // access.
            return
                this.Phase == other.Phase &&
                this.Level == other.Level &&
                this.Department == other.Department &&
                this.RoomName == other.RoomName &&
                this.Category == other.Category &&
                this.Type == other.Type &&
                this.Family == other.Family &&
                this.SpaceName == other.SpaceName &&
                this.RoomNumber == other.RoomNumber &&
                this.Id == other.Id &&
                this.ZoneName == other.ZoneName &&
                this.SpaceNumber == other.SpaceNumber &&
                this.Functionality == other.Functionality &&
                this.HostType == other.HostType &&
                this.HostFamily == other.HostFamily &&
                this.Document == other.Document &&
                this.BID_Keynote == other.BID_Keynote &&
                this.BID_Phase == other.BID_Phase &&
                this.Mark == other.Mark &&
                this.SystemType == other.SystemType &&
                this.SystemName == other.SystemName &&
                this.LevelSection == other.LevelSection &&
                this.HostID == other.HostID &&
                this.HostCategoryId == other.HostCategoryId &&
                this.HostFamily == other.HostFamily &&
                this.HostType == other.HostType &&
                this.HostMark == other.HostMark
                ;
        }

        #endregion

        [Obsolete("User overload with DataTable - to get a valid rowfilter")]
        public string GetRowFilter()
        {
            // Passes a null table, so every string property is considered. The Obsolete attribute
            // makes callers get a compiler warning.
            DataTable tableToFilter = null;
            return this.GetRowFilter(tableToFilter);
        }
        public string GetRowFilter(DataTable tableToFilter)
        {
            // Only string-typed properties are used, and when a table is given only those with a
            // same-named column, so terms for absent columns are left out. Term order follows
            // Type.GetProperties, which is not guaranteed to match declaration order. Example:
            // with Level "L1" and Category "Walls" set, the rest null, and a table holding both
            // columns, two terms are joined as "<Level term> AND <Category term>" in reflection
            // order; with nothing set the result is "".
            PropertyInfo[] properties = this.GetType().GetProperties();
            foreach (PropertyInfo propInfo in properties)
            {
                if (object.ReferenceEquals(propInfo.PropertyType, typeof(string)))
                {
                    if (tableToFilter == null || tableToFilter.Columns.Contains(propInfo.Name))
                        FormFieldRowFilterPart(propInfo.GetValue(this, null) as string, propInfo.Name);
                }
            }
            string rowFilter;
            if(_rowFilterSB != null)
                rowFilter = _rowFilterSB.ToString();
            else
                rowFilter = string.Empty;
            // _rowFilterSB carries the terms between FormFieldRowFilterPart calls and is reset
            // here so the next call starts fresh. For that reason, two GetRowFilter calls on one
            // instance must not overlap.
            _rowFilterSB = null;
            return rowFilter;
        }

        private StringBuilder _rowFilterSB;
        /// <summary>
        /// The first term creates the builder with no prefix, and each later term is preceded by "
        /// AND ".
        /// </summary>
        private void FormFieldRowFilterPart(string fieldValue, string fieldName)
        {
            const string andFormat = " AND ";

            object objValue = GetFieldValueForDb(fieldValue);
            if (objValue != null)
            {
                if (_rowFilterSB == null)
                    _rowFilterSB = new StringBuilder();
                else
                    _rowFilterSB.Append(andFormat);
                _rowFilterSB.Append(DataSetUtilities.GetString4RowFilter(fieldName, objValue));
            }
        }

        /// <summary>
        /// Null means no term. A value equal to GlobalConstants.emptyDataString is turned into
        /// DBNull.Value before it reaches GetString4RowFilter, and any other string is passed
        /// through unchanged.
        /// </summary>
        private static object GetFieldValueForDb(string fieldValue)
        {
            object fieldValueForDbTable = null;
            if (fieldValue != null)
            {
                if (fieldValue.Equals(GlobalConstants.emptyDataString))
                    fieldValueForDbTable = DBNull.Value;
                else
                    fieldValueForDbTable = fieldValue;
            }
            return fieldValueForDbTable;
        }
    }
}
