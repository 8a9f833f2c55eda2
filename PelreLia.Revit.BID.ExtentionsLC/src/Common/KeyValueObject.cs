/*
 * Pairs a string key with an untyped object value, both public fields that can be set by the
 * two-argument constructor or later.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class KeyValueObject
    {
        public string Key;
        public object Value;

        public KeyValueObject()
        {
        }

        public KeyValueObject(string Key, System.Object Value)
        {
            this.Key = Key;
            this.Value = Value;
        }
    }
}
