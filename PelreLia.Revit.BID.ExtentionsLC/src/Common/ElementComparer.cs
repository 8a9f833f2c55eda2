/*
 * Compares Revit elements by UniqueId rather than by reference, so separately fetched objects for
 * the same element count as equal in sets and lookups.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public class ElementComparer<elementType> : IEqualityComparer<elementType> where elementType : Element
    {
        /// <summary>
        /// Each closed generic type gets its own instance, created on the first read of Instance.
        /// </summary>
        private static ElementComparer<elementType> _instance;

        public static ElementComparer<elementType> Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ElementComparer<elementType>();
                return _instance;
            }
        }

        public bool Equals(elementType x, elementType y)
        {
            if (x != null && y != null)
            {
                return x.UniqueId.Equals(y.UniqueId);
            }
            else
            {
                if (x == null && y == null)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Hashes the same UniqueId that Equals compares, so equal elements land in one bucket; a
        /// null argument throws instead of hashing.
        /// </summary>
        public int GetHashCode(elementType obj)
        {
            if (obj != null)
                return obj.UniqueId.GetHashCode();
            else
                throw new System.Exception("GetHashCode obj is Null!");
        }
    }
}
