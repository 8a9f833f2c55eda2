using System;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SortGrids
{
    /// <summary>
    /// Letter marks as numbers and back, counting like columns of a spreadsheet: A = 1, Z = 26,
    /// AA = 27 (upper case) or a = 1 ... (lower case).
    /// </summary>
    public static class MyFunc
    {
        public static int LetterToNumber(string letters)
        {
            int a = 65, modMax = 26;
            return LetterToNumber(letters, ref a, ref modMax);
        }

        public static int LetterToNumberLower(string letters)
        {
            int a = 97, modMax = 26;
            return LetterToNumberLower(letters, ref a, ref modMax);
        }

        /// <summary>
        /// a is the code of the first letter and modMax the number of letters; the values given
        /// are the ones used, and are left as they are for NumberToLetter. Throws for a character
        /// outside the range or a number too large for an int.
        /// </summary>
        public static int LetterToNumber(string letters, ref int a, ref int modMax)
        {
            if (string.IsNullOrEmpty(letters))
                throw new ArgumentException("No letters.");
            int result = 0;
            foreach (char c in letters)
            {
                int digit = c - a + 1;
                if (digit < 1 || digit > modMax)
                    throw new ArgumentException("'" + c + "' is not a letter of the mark.");
                result = checked(result * modMax + digit);
            }
            return result;
        }

        public static int LetterToNumberLower(string letters, ref int a, ref int modMax)
        {
            return LetterToNumber(letters, ref a, ref modMax);
        }

        public static string NumberToLetter(int number)
        {
            return NumberToLetter(number, 65, 26);
        }

        public static string NumberToLetterLower(int number)
        {
            return NumberToLetter(number, 97, 26);
        }

        /// <summary>
        /// 0 or less gives an empty text.
        /// </summary>
        public static string NumberToLetter(int number, int a, int modMax)
        {
            string result = "";
            while (number > 0)
            {
                number--;
                result = (char)(a + number % modMax) + result;
                number /= modMax;
            }
            return result;
        }

        public static string NumberToLetterLower(int number, int a, int modMax)
        {
            return NumberToLetter(number, a, modMax);
        }
    }
}
