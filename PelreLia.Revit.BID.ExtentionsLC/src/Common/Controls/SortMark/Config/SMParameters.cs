/*
 * Keeps an ordered list of SMParameter objects that is looked up by parameter ID. It converts to
 * and from list box items and can be trimmed to the parameters that are available or that exist.
 * Presence checks go through List.Contains, so they use the element type's Equals. Lookups by ID
 * compare ID().Value instead.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.Config
{
    using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortMark.HellperClasses;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class SMParameters : List<SMParameter>
    {
        public SMParameters()
        {
        }

        /// <summary>
        /// Each item's Key is cast with `as`, so a key that is not an SMParameter is added as a
        /// null entry. Item order is preserved.
        /// </summary>
        public SMParameters(MyListBoxItems items) : this()
        {
            using (List<MyListBoxItem>.Enumerator enumerator = items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    MyListBoxItem current = enumerator.Current;
                    base.Add(current.Key as SMParameter);
                }
            }
        }

        /// <summary>
        /// Scans the list in order and returns the first entry whose ID().Value equals the given
        /// ID's Value. If two entries share an ID, the earlier one wins. An empty list or no match
        /// returns null.
        /// </summary>
        public SMParameter GetItem(SMParameterId ID)
        {
            using (List<SMParameter>.Enumerator enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {

                    SMParameter current = enumerator.Current;
                    if (current.ID().Value == ID.Value)
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        public void SetItem(SMParameterId ID, SMParameter value)
        {
            bool flag = false;
            using (List<SMParameter>.Enumerator enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SMParameter current = enumerator.Current;
                    if (current.ID().Value == ID.Value)
                    {
                        flag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one list box item per parameter through ToListBoxItem, in list order. An empty
        /// list gives an empty collection.
        /// </summary>
        public MyListBoxItems ToMyListBoxItems()
        {
            MyListBoxItems items = new MyListBoxItems();
            using (List<SMParameter>.Enumerator enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SMParameter current = enumerator.Current;
                    items.Add(current.ToListBoxItem());
                }
            }
            return items;
        }
        /// <summary>
        /// Adds the parameter only when no equal entry is already present, so calling this twice
        /// with the same parameter leaves a single entry.
        /// </summary>
        public void AddIfNotContains(SMParameter param)
        {
            if (!base.Contains(param))
            {
                base.Add(param);
            }
        }
        /// <summary>
        /// Adds each incoming parameter that is not already present. Duplicates inside the incoming
        /// set are also added only once, because each add is visible to the next Contains check.
        /// </summary>
        public void AddRangeIfNotContains(SMParameters @params)
        {
            using (List<SMParameter>.Enumerator enumerator = @params.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SMParameter current = enumerator.Current;
                    if (!base.Contains(current))
                    {
                        base.Add(current);
                    }
                }
            }
        }
        /// <summary>
        /// Reconciles the list with availableParams. Entries that are found there are replaced in
        /// place by the available copy, looked up by ID. Entries that are not found are removed.
        /// For example, with [A, B, C] and available {A', C'}, the result is [A', C']. Removal
        /// waits until after the indexed loop, so that indices do not shift while the loop runs.
        /// </summary>
        public void FixAndRemoveNonAvailable(SMParameters availableParams)
        {
            SMParameters parameters = new SMParameters();
            for (int i = 0; i <= (base.Count - 1); i++)
            {
                SMParameter param = base[i];
                if (!availableParams.Contains(param))
                {
                    parameters.Add(param);
                }
                else
                {
                    base[i] = availableParams.GetItem(param.ID());
                }
            }
            // Remove deletes the first equal entry each time. A parameter that appears twice in
            // the list is collected twice, so both copies are removed.
            using (List<SMParameter>.Enumerator enumerator = parameters.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SMParameter item = enumerator.Current;
                    base.Remove(item);
                }
            }
        }
        /// <summary>
        /// Drops every parameter whose Exists is false. Entries are collected first and removed in
        /// a second pass, because changing a List while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        public void RemoveNotExisting()
        {
            SMParameters parameters = new SMParameters();
			SMParameter param;
			using (var enumerator = GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    param = enumerator.Current;
                    if (!param.Exists)
                    {
                        parameters.Add(param);
                    }
                }
            }
            using (var enumerator = parameters.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    param = enumerator.Current;
                    base.Remove(param);
                }
            }
        }
    }
}
