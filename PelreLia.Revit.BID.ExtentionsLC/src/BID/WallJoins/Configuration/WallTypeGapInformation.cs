/*
 * Keeps a table of join settings for wall types, each entry pairing a type name and family name
 * with a gap distance, a join flag and the type's ids. WallTypesXmlInformation matches entries on
 * the name pair. AddUpdateType either overwrites a match in place or appends a new entry. The two
 * Wall queries look up the wall's type and fall back to a default. Lookup failures are swallowed,
 * so callers get null, false or the default instead of an exception.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.BID.WallJoins.Configuration {
    using Autodesk.Revit.DB;
    using PelreLia.Revit.BID.ExtentionsLC.Common;
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Linq;
    /// <summary>
    /// One table entry with unchecked setters, so any field may be null, including the names used
    /// as the match key.
    /// </summary>
    public class WallTypeGapInformation
    {
        private int _elementId;
        private string _uniqueId;
        private string _typeName;
        private string _typeFamilyName;
        private double _gapDistance;
        private bool _allowJoins;

        public bool AllowJoins
        {
            get
            {
                return this._allowJoins;
            }
            set
            {
                this._allowJoins = value;
            }
        }

        public double GapDistance
        {
            get
            {
                return this._gapDistance;
            }
            set
            {
                this._gapDistance = value;
            }
        }

        public string TypeFamilyName
        {
            get
            {
                return this._typeFamilyName;
            }
            set
            {
                this._typeFamilyName = value;
            }
        }

        public string TypeName
        {
            get
            {
                return this._typeName;
            }
            set
            {
                this._typeName = value;
            }
        }

        public string UniqueId
        {
            get
            {
                return this._uniqueId;
            }
            set
            {
                this._uniqueId = value;
            }
        }

        public int ElementId
        {
            get { return this._elementId; }
            set { this._elementId = value; }
        }
    }
    public class WallTypesXmlInformation
    {
        /// <summary>
        /// Result of GetIfUnjoinIsAllowed when the wall's type has no entry or the lookup fails.
        /// </summary>
        private const bool _defaultIfUnjoinAllowed = true;
        /// <summary>
        /// Public and settable from outside, so every method checks it for null; both adding
        /// methods replace a null list with a new one holding only the new entry.
        /// </summary>
        public List<WallTypeGapInformation> _wallTypes;
        public WallTypesXmlInformation()
        {
            this._wallTypes = new List<WallTypeGapInformation>();
        }

        /// <summary>
        /// Returns the first entry with this TypeName whatever its family, so when two families
        /// share a type name the earlier-added entry wins. An entry with a null TypeName makes
        /// Equals throw inside the query; that is caught and null is returned even if a later entry
        /// would match.
        /// </summary>
        public WallTypeGapInformation GetTypeInformation(string typeName)
        {
            if (this._wallTypes != null)
            {
                WallTypeGapInformation _GapInfo = null;

                try
                {
                    _GapInfo = (from x in this._wallTypes where x.TypeName.Equals(typeName) select x).FirstOrDefault<WallTypeGapInformation>();
                }
                catch
                {
                }

                return _GapInfo;
            }
            return null;
        }
        /// <summary>
        /// Both names must match; this pair is the key used by IsInList and both AddUpdateType
        /// overloads.
        /// </summary>
        public WallTypeGapInformation GetTypeInformation(string typeName, string familyName)
        {
            if (this._wallTypes != null)
            {
                WallTypeGapInformation _GapInfo = null;

                try
                {
                    _GapInfo = (from x in this._wallTypes where x.TypeName.Equals(typeName) && x.TypeFamilyName.Equals(familyName) select x).FirstOrDefault<WallTypeGapInformation>();
                }
                catch
                {
                }

                return _GapInfo;
            }

            return null;
        }
        /// <summary>
        /// On a match, fields are copied into the existing object, so anyone holding that entry
        /// sees the new values; otherwise the passed object itself is added.
        /// </summary>
        public void AddUpdateType(WallTypeGapInformation gapInfo)
        {
            if (this._wallTypes != null)
            {
                if (this.IsInList(gapInfo))
                {
                    var oldGapInfo = this.GetTypeInformation(gapInfo.TypeName, gapInfo.TypeFamilyName);
                    Update(gapInfo, oldGapInfo);
                }
                else
                    this._wallTypes.Add(gapInfo);
            }
            else
                this._wallTypes = new List<WallTypeGapInformation>() { gapInfo };
        }
        /// <summary>
        /// Returns the existing entry for the element's type unchanged, or adds one with defaults
        /// (joins allowed, gap 0); returns null if either name parameter is missing.
        /// </summary>
        public WallTypeGapInformation AddUpdateType(Element e)
        {
            if (this._wallTypes != null)
            {
                var nameParam = e.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
                var familyNameParam = e.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                if (nameParam != null && familyNameParam != null)
                {
                    var gapInfo = this.GetTypeInformation(nameParam.AsString(), familyNameParam.AsString());
                    if (gapInfo == null)
                    {
                        gapInfo = FromElement(e);
                        this._wallTypes.Add(gapInfo);
                    }
                    return gapInfo;
               }
                else
                    return null;
            }
            else
            {
                // With no list, the entry is built without the parameter check above.
                var gapInfo = FromElement(e);
                this._wallTypes = new List<WallTypeGapInformation>() { gapInfo };
                return gapInfo;
            }
        }
        /// <summary>
        /// Fields are set in order inside one try, so a failure part way, such as a missing family
        /// name parameter, returns an entry whose later fields stay null or zero.
        /// </summary>
        private WallTypeGapInformation FromElement(Element e)
        {
            WallTypeGapInformation gapIno = new WallTypeGapInformation();

            try
            {
                gapIno.AllowJoins = true;
                gapIno.ElementId = e.Id.IntegerValue;
                gapIno.UniqueId = e.UniqueId;
                gapIno.GapDistance = 0;
                gapIno.TypeName = e.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM).AsString();
                gapIno.TypeFamilyName = e.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString();
            }
            catch
            {
            }

            return gapIno;
        }
        /// <summary>
        /// Copies every field, names included, from newInfo onto oldInfo; oldInfo remains the
        /// object held in the list.
        /// </summary>
        private void Update(WallTypeGapInformation newInfo, WallTypeGapInformation oldInfo)
        {
            oldInfo.AllowJoins = newInfo.AllowJoins;
            oldInfo.ElementId = newInfo.ElementId;
            oldInfo.GapDistance = newInfo.GapDistance;
            oldInfo.TypeFamilyName = newInfo.TypeFamilyName;
            oldInfo.TypeName = newInfo.TypeName;
            oldInfo.UniqueId = newInfo.UniqueId;
        }
        /// <summary>
        /// False for null input, a null list, or when a name comparison throws.
        /// </summary>
        public bool IsInList(WallTypeGapInformation gapInfo)
        {
            if (gapInfo != null)
            {
                if (this._wallTypes != null)
                {
                    try
                    {
                        return (from x in this._wallTypes where
                                x.TypeName.Equals(gapInfo.TypeName) &&
                                x.TypeFamilyName.Equals(gapInfo.TypeFamilyName)
                                select x).Any();

                    }
                    catch
                    {
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Example: an entry with gap 0.5 for the wall's type returns 0.5; an unlisted type called
        /// with defaultGapDistance 0.25 returns 0.25. A type without the family parameter also gets
        /// the default, because get_Parameter returns null and the AsString call throws into the
        /// catch.
        /// </summary>
        public double GetGapDistanceForType(Wall wall, double defaultGapDistance = 0)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    var gapInfo = this.GetTypeInformation(wall.WallType.Name,
                            wall.WallType.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString());
                    if (gapInfo != null)
                        return gapInfo.GapDistance;
                }
                catch
                {
                }
            }
            return defaultGapDistance;
        }

        /// <summary>
        /// Same lookup as GetGapDistanceForType, but returns the entry's AllowJoins flag, or the
        /// constant true.
        /// </summary>
        internal bool GetIfUnjoinIsAllowed(Wall wall)
        {
            if (wall != null && wall.WallType != null)
            {
                try
                {
                    var gapInfo = this.GetTypeInformation(wall.WallType.Name,
                            wall.WallType.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).AsString());
                    if (gapInfo != null)
                        return gapInfo.AllowJoins;
                }
                catch
                {
                }
            }
            return _defaultIfUnjoinAllowed;
        }
    }
}
