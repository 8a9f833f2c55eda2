/*
 * Reduces column settings and row cells to the visible columns only, so the header list and each
 * row list line up position by position.
 */
namespace PelreLia.Revit.BID.ExtentionsLC.DrawDataTable
{
    #region Import
    using System.Collections.Generic;
    #endregion

    internal class TextAndHeaderDataWrapProcessing
    {
        public static List<string> PopulateHeaderData(List<DataFormattingSettings> formatingContent)
        {
            List<string> textDataLoaded = new List<string>();
            int index = formatingContent.Count;
            for (int j = 0; j < index; j++)
            {
                var element = formatingContent[j];
                if (!element.hidden)
                {
                    var data = element.columnHeaderName;
                    textDataLoaded.Add(data);
                }
            }

            return textDataLoaded;
        }

        /// <summary>
        /// j indexes both formatingContent and the row's cells, so row i needs at least as many
        /// cells as there are settings. With three columns and the middle one hidden, it returns
        /// [_rowData[i][0], _rowData[i][2]], matching PopulateHeaderData's order.
        /// </summary>
        public static List<string> PopulateTextData(List<List<string>> _rowData, int i, List<DataFormattingSettings> formatingContent)
        {
            List<string> textDataLoaded = new List<string>();

            int index = formatingContent.Count;
            for (int j = 0; j < index; j++)
            {
                var element = formatingContent[j];
                if (!element.hidden)
                {
                    string data = _rowData[i][j];
                    textDataLoaded.Add(data);   
                }
            }

            return textDataLoaded; 
        }
    }
}
