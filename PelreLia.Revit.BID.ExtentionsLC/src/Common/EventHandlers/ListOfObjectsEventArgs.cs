/*
 * Event arguments that carry a list of objects, stored as the caller's list reference.
 */
using System;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.EventHandlers
{
    public class ListOfObjectsEventArgs : EventArgs
    {
        public List<Object> Objects;

        public ListOfObjectsEventArgs(List<Object> Objects)
        {
            this.Objects = Objects;
        }
    }
}
