/*
 * Builds a detached description of a Revit parameter (name, group label, storage and parameter
 * type, id, shared GUID or built-in enum, read-only and has-value flags) that other code can keep
 * and compare without holding the live Parameter. The Parameter-based constructor reads these
 * values one by one, checking each enum with IsEnumDefined and catching exceptions, so a parameter
 * that fails partway still gives an object with everything read before the failure. The name-based
 * constructors build descriptions that have no Parameter behind them. The GetFromList overloads
 * search lists of these objects, and ClonePi copies one object's fields onto another.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class ParameterInfo
    {
        #region Public variables

        /// <summary>
        /// The property below has no setter, so this field is written only by the Parameter
        /// constructors and by ClonePi, which assigns it directly.
        /// </summary>
        public DisplayUnitType _displayUnitType;
        private string _value;

        
        private bool _instance;

        
        private string _name;

       

        private string _group;

        private StorageType _storageType;

        private ParameterType _parameterType;

        private List<KeyValue> _keyValueList;

        private string _mlCode;
        #endregion

        #region Public properties

        public DisplayUnitType DisplayUnitType
        {
            get
            {
                return _displayUnitType;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public bool Instance { get { return _instance; } set { _instance = value; } }

        public string Name { get { return _name; } set { _name = value; } }

        public string Group { get { return _group; } set { _group = value; } }

        public StorageType StorageType
        {
            get { return _storageType; }
            set { _storageType = value; }
        }

        public ParameterType ParameterType { get { return _parameterType; } set { _parameterType = value; } }

        public List<KeyValue> KeyValueList { get { return _keyValueList; } set { _keyValueList = value; } }

        /// <summary>
        /// -1 means no id was recorded; the getter then reports the built-in enum's integer
        /// instead, so a hand-built entry with IsBuiltinParameter true and BuiltinParam X returns
        /// (int)X, which is what GetFromList(list, BuiltInParameter) compares against.
        /// </summary>
        private int _parameterId = -1;
        public int ParameterId
        {
            get
            {
                if (_parameterId == -1 && IsBuiltinParameter)
                {
                    return (int)BuiltinParam;
                }
                return _parameterId;
            }
            set
            {
                _parameterId = value;
            }
        }
        public string mlCode { get { return _mlCode; } set { _mlCode = value; } }
        

        private bool _isShared;
        public bool IsShared
        {
            get
            {
                return _isShared;
            }
            set
            {
                _isShared = value;
            }
        }

        /// <summary>
        /// Stays empty for non-shared parameters and when reading the GUID throws.
        /// </summary>
        private string _sharedGUID = "";
        public string SharedGUID
        {
            get
            {
                return _sharedGUID;
            }
            set
            {
                _sharedGUID = value;
            }
        }

        /// <summary>
        /// Starts true, so instances built without a Parameter count as holding a value.
        /// </summary>
        private bool _hasValue = true;
        public bool HasValue
        {
            get { return _hasValue; }
            set { _hasValue = value; }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        /// <summary>
        /// INVALID marks that no group was read; ClonePi and the constructor only overwrite it with
        /// a defined enum value.
        /// </summary>
        private BuiltInParameterGroup _parameterGroup = BuiltInParameterGroup.INVALID;
        public BuiltInParameterGroup ParameterGroup
        {
            get
            {
                return _parameterGroup;
            }
            set
            {
                _parameterGroup = value;
            }
        }

        private bool _isBuiltinParameter;
        public bool IsBuiltinParameter
        {
            get
            {
                return _isBuiltinParameter;
            }
            set
            {
                _isBuiltinParameter = value;
            }
        }

        private BuiltInParameter _builtinParam = BuiltInParameter.INVALID;
        public BuiltInParameter BuiltinParam
        {
            get
            {
                return _builtinParam;
            }
            set
            {
                _builtinParam = value;
            }
        }

        #endregion

        /// <summary>
        /// Enum.IsDefined throws on a null value or a value whose type does not match enumType;
        /// this wrapper turns any such exception into false.
        /// </summary>
        public static bool IsEnumDefined(Type enumType, object value)
        {
            try
            {
                return Enum.IsDefined(enumType, value);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Name, group label and the two type fields are read outside any try, so a failure there
        /// reaches the caller; everything after it is inside one try, where the first exception
        /// leaves all later fields at their defaults.
        /// </summary>
        public ParameterInfo(Parameter parameter, bool instance)
        {
            _name = parameter.Definition.Name;
            _instance = instance;
            _group = LabelUtils.GetLabelFor(parameter.Definition.ParameterGroup);
            if (IsEnumDefined(typeof(StorageType), parameter.StorageType))
            {
                _storageType = parameter.StorageType;
            }
            if (IsEnumDefined(typeof(ParameterType), parameter.Definition.ParameterType))
            {
                _parameterType = parameter.Definition.ParameterType;
            }
            try
            {
                _parameterId = parameter.Id.IntegerValue;

                try
                {
                    // This has its own try so that a failing DisplayUnitType read does not skip
                    // HasValue, IsReadOnly, group and shared data.
                    if (IsEnumDefined(typeof(DisplayUnitType), parameter.DisplayUnitType))
                    {
                        _displayUnitType = parameter.DisplayUnitType;
                    }
                }
                catch { }
                _hasValue = parameter.HasValue;
                _isReadOnly = parameter.IsReadOnly;
                if (IsEnumDefined(typeof(BuiltInParameterGroup), parameter.Definition.ParameterGroup))
                {
                    _parameterGroup = parameter.Definition.ParameterGroup;
                }
                _isShared = parameter.IsShared;
                // Shared parameters record their GUID; others try the built-in enum through
                // InternalDefinition, and if the definition is not one, the cast yields null, the
                // access throws and the inner catch leaves the built-in fields unset.
                if (_isShared)
                {
                    try
                    {
                        _sharedGUID = parameter.GUID.ToString();
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        if (IsEnumDefined(typeof(BuiltInParameter), (parameter.Definition as InternalDefinition).BuiltInParameter))
                        {
                            BuiltinParam = (parameter.Definition as InternalDefinition).BuiltInParameter;
                            // INVALID is itself a defined enum member and passes IsEnumDefined, so
                            // it is excluded here before the parameter is marked built-in.
                            if (BuiltinParam != BuiltInParameter.INVALID)
                            {
                                IsBuiltinParameter = true;
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// The base constructor already attempts the display unit read; with initDisplayUnitType
        /// false the result of that attempt is kept unchanged.
        /// </summary>
        public ParameterInfo(Parameter parameter, bool instance, bool initDisplayUnitType)
            : this(parameter, instance)
        {
            try
            {
                if (initDisplayUnitType && IsEnumDefined(typeof(DisplayUnitType), parameter.DisplayUnitType))
                {
                    _displayUnitType = parameter.DisplayUnitType;

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Describes a parameter with no Parameter behind it: always instance-bound and placed in
        /// the fixed "BID Grouping" group, with id -1 and no built-in or shared data.
        /// </summary>
        public ParameterInfo(string name, StorageType storageType)
        {
            _name = name;
            _instance = true;
            _group = "BID Grouping";
            _storageType = storageType;
        }

        public ParameterInfo(string name, StorageType storageType, string mlCode)
            : this(name, storageType)
        {
            _mlCode = mlCode;
        }

        /// <summary>
        /// Storage and parameter type stay at their enum defaults here.
        /// </summary>
        public ParameterInfo(string name, bool instance, string group)
        {
            _name = name;
            _instance = instance;
            _group = group;
        }

        public ParameterInfo(string name, bool instance, string group, string mlCode)
        {
            _name = name;
            _instance = instance;
            _group = group;
            _mlCode = mlCode;            
        }

        public ParameterInfo() { }

        /// <summary>
        /// Returns the first entry whose name matches exactly (case-sensitive), so with duplicate
        /// names the earliest wins; a null list throws inside the try and gives null.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, string name)
        {
            try
            {
                foreach (ParameterInfo pi in list)
                {
                    if (pi.Name == name)
                    {
                        return pi;
                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Compares through the ParameterId getter, so it matches both entries whose stored id
        /// equals the enum's integer and built-in entries with no id that fall back to the enum
        /// value.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, BuiltInParameter parameter)
        {
            try
            {
                int parameterHashValue = (int)parameter;
                foreach (ParameterInfo pi in list)
                {
                    if (pi.ParameterId == parameterHashValue)
                    {
                        return pi;
                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Each entry is tested in list order by two rules and the first hit is returned: same
        /// built-in enum, used only when pi is a valid built-in, otherwise equal storage type,
        /// parameter type and name; an entry that throws is skipped, and a null pi makes every
        /// entry throw, giving null.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, ParameterInfo pi)
        {
            try
            {
                foreach (ParameterInfo pi2 in list)
                {
                    try
                    {
                        if (pi.IsBuiltinParameter && pi.BuiltinParam != BuiltInParameter.INVALID &&
                            pi2.BuiltinParam == pi.BuiltinParam)
                        {
                            return pi2;
                        }
                        if (pi2.StorageType == pi.StorageType && pi2.ParameterType == pi.ParameterType && pi2.Name == pi.Name)
                        {
                            return pi2;
                        }
                    }
                    catch { }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// A null target is ignored. KeyValueList is assigned by reference, so both objects share
        /// one list afterwards; enum fields are copied only when defined, otherwise the target
        /// keeps its own value.
        /// </summary>
        public void ClonePi(ParameterInfo piClone)
        {
            if (null != piClone)
            {
                if (IsEnumDefined(typeof(BuiltInParameter), BuiltinParam))
                {
                    piClone.BuiltinParam = BuiltinParam;
                }
                if (IsEnumDefined(typeof(DisplayUnitType), DisplayUnitType))
                {
                    piClone._displayUnitType = DisplayUnitType;
                }
                piClone.Group = Group;
                piClone.HasValue = HasValue;
                piClone.Instance = Instance;
                piClone.IsBuiltinParameter = IsBuiltinParameter;
                piClone.IsReadOnly = IsReadOnly;
                piClone.IsShared = IsShared;
                piClone.KeyValueList = KeyValueList;
                piClone.Name = Name;
                if (IsEnumDefined(typeof(BuiltInParameterGroup), ParameterGroup))
                {
                    piClone.ParameterGroup = ParameterGroup;
                }
                // Uses the getter, so a built-in source with id -1 gives the target its enum
                // integer as an explicit id.
                piClone.ParameterId = ParameterId;
                if(IsEnumDefined(typeof(ParameterType), ParameterType))
                {
                    piClone._parameterType = ParameterType;
                }
                piClone.SharedGUID = SharedGUID;
                if (IsEnumDefined(typeof(StorageType), StorageType))
                {
                    piClone._storageType = StorageType;
                }
                piClone.Value = Value;
                piClone.mlCode = mlCode;
            }
        }
    }

}
