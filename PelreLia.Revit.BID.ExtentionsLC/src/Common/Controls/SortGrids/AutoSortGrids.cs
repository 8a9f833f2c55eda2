namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
    /// <summary>
    /// Splits a start mark into the text kept in front, the counting part and the text kept
    /// behind.
    /// </summary>
    public static class AutoSortGrids
    {
        /// <summary>
        /// The counting part is the last run of digits, or, without digits, the last run of
        /// letters. prefixIndex is where it starts (so "A-15" gives 2) and postfix what follows
        /// it; prefixIndex is -2 when the mark has neither digits nor letters.
        /// </summary>
        public static void GetMarkAlgorithm(string mark, ref int prefixIndex, ref string postfix)
        {
            postfix = "";
            if (string.IsNullOrEmpty(mark))
            {
                prefixIndex = -2;
                return;
            }
            int end = LastIndex(mark, char.IsDigit);
            System.Func<char, bool> kind = char.IsDigit;
            if (end < 0)
            {
                end = LastIndex(mark, char.IsLetter);
                kind = char.IsLetter;
            }
            if (end < 0)
            {
                prefixIndex = -2;
                return;
            }
            int start = end;
            while (start > 0 && kind(mark[start - 1]))
                start--;
            prefixIndex = start;
            postfix = mark.Substring(end + 1);
        }

        private static int LastIndex(string text, System.Func<char, bool> test)
        {
            for (int i = text.Length - 1; i >= 0; i--)
                if (test(text[i]))
                    return i;
            return -1;
        }
    }
}
