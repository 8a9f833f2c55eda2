/*
 * Pairs a key object with display text for list and combo boxes. ToString supplies the shown text,
 * while Equals compares only by Key, so items with the same key and different text are equal.
 */
using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses
{
    [Serializable()]
    public class MyListBoxItem
    {

        private object m_key;
        private string m_value;
        public object Key
        {
            get { return m_key; }
            set { m_key = value; }
        }
        public string Value
        {
            get { return m_value; }
            set
            {
                // A null assignment is ignored and the previous text stays. Through the
                // two-argument constructor, a null value keeps the default "Display value string".
                if (value != null)
                {
                    m_value = value;
                }
            }
        }

        /// <summary>
        /// Placeholder key and text remain when nothing else is assigned.
        /// </summary>
        public MyListBoxItem()
        {
            m_key = "Key object";
            m_value = "Display value string";
        }

        public MyListBoxItem(object key, string value)
            : this()
        {
            this.Key = key;
            this.Value = value;
        }

        public override string ToString()
        {
            // Generates the text shown in the combo box
            return Value;
        }

        /// <summary>
        /// Equality depends on Key alone. A DBNull argument is checked with the Visual Basic
        /// runtime's IsDBNull, and any object that is not a MyListBoxItem compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((obj == null))
            {
                return this == null;
            }
            else if (Microsoft.VisualBasic.Information.IsDBNull(obj))
            {
                return Microsoft.VisualBasic.Information.IsDBNull(this);
            }
            else if (obj is MyListBoxItem)
            {
                MyListBoxItem other = (MyListBoxItem)obj;
                if (other.Key != null & Key != null)
                {
                    // Keys of different runtime types are never equal. For example, key 1 (int)
                    // and key "1" (string) return false before Equals is called.
                    if (other.Key.GetType() != (object)Key.GetType())
                    {
                        return false;
                    }
                    return other.Key.Equals(Key);
                }
                else
                {
                    // Two items whose keys are both null are equal. One null key and one non-null
                    // key are not.
                    return other.Key == null & Key == null;
                }
            }
            return false;
        }
    }

}
