/*
 * Stores arbitrary objects under string keys in a dictionary that is created on first write.
 * AddOrRefreshItem inserts or overwrites a value, and GetValue reads it back, giving null for an
 * absent key. Both methods log exceptions through DebugUtilities instead of throwing.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    using PelreLia.Revit.BID.ExtentionsLC.Utilities;
    using System;
    using System.Collections.Generic;

    public class AdditionalObjects
    {
        /// <summary>
        /// Stays null until the first AddOrRefreshItem call, unless it is assigned from outside.
        /// </summary>
        public Dictionary<string, object> Objects;

        public AdditionalObjects()
        {
        }

        public void AddOrRefreshItem(string key, object value)
        {
            // A null key makes ContainsKey throw; the exception is logged and nothing is stored.
            try
            {
                if (this.Objects == null)
                {
                    this.Objects = new Dictionary<string, object>();
                }
                if (this.Objects.ContainsKey(key))
                {
                    this.Objects[key] = value;
                }
                else
                {
                    this.Objects.Add(key, value);
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" AddItem(string key, object value)  ", exception);
            }
        }

        public object GetValue(string key)
        {
            try
            {
                // If nothing was ever added, Objects is null and this throws; the catch logs it
                // and null is returned.
                if (this.Objects.ContainsKey(key))
                {
                    return this.Objects[key];
                }
            }
            catch (Exception exception)
            {
                DebugUtilities.WriteLine(" GetPropertyValue(string key)  ", exception, this);
            }
            return null;
        }
    }
}
