/*
 * Keeps string key/value pairs that XmlSerializer can write, plus static helpers that treat a
 * List<KeyValue> as a small map searched in order, where the first entry with a matching key wins.
 * The adding helpers take the list by ref so that a null list is replaced by a new one the caller
 * then holds. The lookups catch any exception and answer null or false instead.
 */
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Serializations
{

    public class KeyValue
    {
        /// <summary>
        /// XmlSerializer writes these public fields. The properties below are XmlIgnore so the same
        /// data is not written twice.
        /// </summary>
        public string Key;
        public string Value;

        /// <summary>
        /// Tag is not serialized, and Clone does not copy it.
        /// </summary>
        string tag = null;
        [System.Xml.Serialization.XmlIgnore]
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string KeyPROP
        {
            get { return Key; }
            set { this.Key = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ValueKPROP
        {
            get { return Value; }
            set { this.Value = value; }
        }

        public KeyValue(){}

        public KeyValue(string Key, string Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        /// <summary>
        /// Updates the first entry with this key in place, or appends a new one; for example,
        /// adding ("a","2") to [("a","1")] leaves the single entry ("a","2").
        /// </summary>
        public static void AddItem(ref List<KeyValue> list, string Key, string Value)
        {
   			if (list == null) list = new List<KeyValue>();
			KeyValue kv = GetItem( list,Key);
			if (kv == null) {
				list.Add(new KeyValue( Key,  Value));
			}
			else {
				kv.Value = Value;
			}			
		}

		/// <summary>
		/// Appends only when no entry has both this key and this value, so the same key can end up
		/// in the list with different values.
		/// </summary>
		public static void AddItemIfBothUnique(ref List<KeyValue> list, string Key, string Value)
		{
			if (list == null) list = new List<KeyValue>();
			KeyValue kv = GetItem(list,Key, Value);
			if (kv == null) {
				list.Add(new KeyValue(Key,  Value));
			}
		}

		public static KeyValue GetItem(List<KeyValue> list, string Key)
		{
		    // A null list or a null entry throws inside the loop, and the catch turns that into a
		    // null result.
		    try { 
			    foreach( KeyValue mykeyvalue in list)
			    {
				    if (mykeyvalue.Key == Key)
				    {
					    return mykeyvalue;
				    }
			    }
            }
            catch { }
			return null;
		}

		public static KeyValue GetItem(List<KeyValue> list, string Key, string Value)
		{
		    try { 
			    foreach( KeyValue mykeyvalue in list)
			    {
				    if (mykeyvalue.Key == Key && mykeyvalue.Value == Value)
				    {
					    return mykeyvalue;
				    }
			    }
            }
            catch { }
			return null;
		}

		public static string GetItemValue(List<KeyValue> list, string Key)
		{
		     try { 
			    foreach( KeyValue mykeyvalue in list)
			    {
				    if (mykeyvalue.Key == Key)
				    {
					    return mykeyvalue.Value;
				    }
			    }
            }
            catch { }
			return null;
		}

		public static bool GetItemValueAsBoolean(List<KeyValue> list, string Key)
		{
		    try { 
                // Convert.ToBoolean gives false for a null value and throws for text other than
                // true or false, which the catch also turns into false.
                return System.Convert.ToBoolean(GetItemValue(list,Key));
            }
            catch { }
            return false;
		}

		public static bool AreValuesEquals(List<KeyValue> x, List<KeyValue> y)
		{
		    try { 
			    // Only the keys of x are checked, so extra keys in y do not matter; an empty x
			    // gives true and a null x gives false.
			    foreach( KeyValue valuex in x)
			    {
				    if (valuex.Value != GetItemValue(y,valuex.Key))
				    {
					    return false;
				    }
			    }
			    return true;
            }
            catch { }
            return false;
		}

		public static List<KeyValue> Clone(List<KeyValue> oldValue)
		{
			List<KeyValue> newValue = new List<KeyValue>();
			try{
				// If copying fails, the entries copied so far are returned.
				foreach(KeyValue kv in oldValue)
				{
					newValue.Add(new KeyValue(kv.Key, kv.Value));
				}
			}
			catch(System.Exception ex)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" List<KeyValue> Clone(List<KeyValue> oldValue) ",ex);
            }
			return newValue;
		}

		 
    }
}
