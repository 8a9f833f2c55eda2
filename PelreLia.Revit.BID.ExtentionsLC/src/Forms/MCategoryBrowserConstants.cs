/*
 * Provides two shared, reassignable column-name strings: "Title" and "HashCode".
 */
namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    using System;

    public class MCategoryBrowserConstants
    {
        public static string ColumnName_Title = "Title";
        public static string ColumnName_HashCode = "HashCode";
    }
}
