/*
 * Keeps a list of pairs linking an inserted Revit element to a related element; items are added
 * either from two elements or ready-made, and removed by matching the inserted element's UniqueId.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    public class InsertedElementData
    {
        /// <summary>
        /// Null until the first AddItem call.
        /// </summary>
        public List<InsertedElementDataItem> Items;
        public InsertedElementDataItem AddItem(Element RelatedElement, Element InsertedElement)
        {
            InsertedElementDataItem item = new InsertedElementDataItem();
            item.RelatedElement = RelatedElement;
            item.InsertedElement = InsertedElement;
            AddItem(item);
            return item;
        }
        public void AddItem(InsertedElementDataItem item)
        {
            if (Items == null) { Items = new List<InsertedElementDataItem>(); }
            Items.Add(item);
        }
        public void Delete(Element Inserted)
        {
            if (Items != null)
            {
                // Only the first item whose inserted element matches is removed; the break ends
                // the loop right after Remove, which avoids changing the list while it is still
                // being enumerated.
                foreach (InsertedElementDataItem item in Items)
                {
                    if (item.InsertedElement.UniqueId == Inserted.UniqueId)
                    {
                        Items.Remove(item);
                        break;
                    }
                }
            }
        }
    }
    public class InsertedElementDataItem
    {
        public Element RelatedElement;
        public Element InsertedElement;
        public Element HostElement;
        public List<Connector> Connectors;
    }
}
