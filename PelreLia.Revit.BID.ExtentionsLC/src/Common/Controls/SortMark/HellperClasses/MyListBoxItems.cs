using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses
{
    /// <summary>
    /// A list of key/display pairs that fills a list or combo box.
    /// </summary>
    [Serializable]
    public class MyListBoxItems : List<MyListBoxItem>
    {
        public MyListBoxItems()
        {
        }

        public void Add(object key, string value)
        {
            Add(new MyListBoxItem(key, value));
        }

        public void ToListBoxItems(ListBox.ObjectCollection items)
        {
            foreach (MyListBoxItem item in this)
                items.Add(item);
        }
    }
}
