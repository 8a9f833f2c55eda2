using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Text helpers, mostly for naming family types as "Name" + separator + symbol, where the
    /// symbol runs 1, 2, 3 ... or a, b, ... z, aa, ab ... or A, B, ... Z, AA ...
    /// </summary>
    public static class StringUtilities
    {
        /// <summary>
        /// The symbol after the given one: the trailing run of digits, lower-case or upper-case
        /// letters is counted up ("9" to "10", "09" to "10", "z" to "aa", "Az" to "Ba"), anything
        /// before it is kept. An empty symbol gives "a".
        /// </summary>
        public static string getNextSymbolFromSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
                return "a";

            int start = symbol.Length - 1;
            Func<char, bool> sameKind = KindOf(symbol[start]);
            if (sameKind == null)
                return symbol + "a";
            while (start > 0 && sameKind(symbol[start - 1]))
                start--;
            string prefix = symbol.Substring(0, start);
            string run = symbol.Substring(start);

            if (char.IsDigit(run[0]))
            {
                string next = (long.Parse(run) + 1).ToString();
                return prefix + next.PadLeft(run.Length, '0');
            }
            bool upper = char.IsUpper(run[0]);
            return prefix + NumberToLetters(LettersToNumber(run, upper) + 1, upper);
        }

        /// <summary>
        /// True when the symbol is not empty and no type of the family already ends with the
        /// separator followed by this symbol.
        /// </summary>
        public static bool isValidSymbol(string separator, string symbol, Family family)
        {
            if (string.IsNullOrEmpty(symbol))
                return false;
            return !findFamilyTypesHavingSeparator(separator, family).Contains(symbol);
        }

        /// <summary>
        /// The symbols after the separator in the names of the family's types, for the types whose
        /// name holds the separator.
        /// </summary>
        public static List<string> findFamilyTypesHavingSeparator(string separator, Family family)
        {
            List<string> symbols = new List<string>();
            if (family == null)
                return symbols;
            foreach (FamilySymbol fs in family.Symbols)
            {
                string symbol = getSymbolsAfterSeparator(fs.Name, separator);
                if (symbol != string.Empty)
                    symbols.Add(symbol);
            }
            return symbols;
        }

        /// <summary>
        /// The part of the name after the last separator; "" when the separator is empty or not in
        /// the name.
        /// </summary>
        public static string getSymbolsAfterSeparator(string name, string separator)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(separator))
                return string.Empty;
            int index = name.LastIndexOf(separator, StringComparison.Ordinal);
            if (index < 0)
                return string.Empty;
            return name.Substring(index + separator.Length);
        }

        /// <summary>
        /// The lowest symbol among the family's types (numbers by value, letters in their running
        /// order, numbers before letters); "" when no type has one.
        /// </summary>
        public static string getEarliestSymbol(string separator, Family family)
        {
            string earliest = string.Empty;
            long earliestOrder = long.MaxValue;
            foreach (string symbol in findFamilyTypesHavingSeparator(separator, family))
            {
                long order;
                long number;
                if (long.TryParse(symbol, out number) && number >= 0)
                    order = number;
                else if (IsLower(symbol))
                    order = int.MaxValue + (long)LetterToNumberLower(symbol);
                else if (IsUpper(symbol))
                    order = int.MaxValue + (long)LetterToNumber(symbol);
                else
                    continue;
                if (order < earliestOrder)
                {
                    earliestOrder = order;
                    earliest = symbol;
                }
            }
            return earliest;
        }

        /// <summary>True when the text is made of upper-case letters only.</summary>
        public static bool IsUpper(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (char c in text)
            {
                if (!char.IsLetter(c) || !char.IsUpper(c))
                    return false;
            }
            return true;
        }

        /// <summary>True when the text is made of lower-case letters only.</summary>
        public static bool IsLower(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (char c in text)
            {
                if (!char.IsLetter(c) || !char.IsLower(c))
                    return false;
            }
            return true;
        }

        /// <summary>The running number of upper-case letters: A = 1, Z = 26, AA = 27.</summary>
        public static int LetterToNumber(string letters)
        {
            return LettersToNumber(letters, true);
        }

        /// <summary>The running number of lower-case letters: a = 1, z = 26, aa = 27.</summary>
        public static int LetterToNumberLower(string letters)
        {
            return LettersToNumber(letters, false);
        }

        /// <summary>
        /// The entries of a list kept as one text, separated by semicolons or line breaks, trimmed,
        /// without empty entries.
        /// </summary>
        public static string[] GetParsedStringData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return new string[0];
            List<string> items = new List<string>();
            foreach (string item in data.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string trimmed = item.Trim();
                if (trimmed.Length > 0)
                    items.Add(trimmed);
            }
            return items.ToArray();
        }

        private static Func<char, bool> KindOf(char c)
        {
            if (c >= '0' && c <= '9')
                return x => x >= '0' && x <= '9';
            if (c >= 'a' && c <= 'z')
                return x => x >= 'a' && x <= 'z';
            if (c >= 'A' && c <= 'Z')
                return x => x >= 'A' && x <= 'Z';
            return null;
        }

        private static int LettersToNumber(string letters, bool upper)
        {
            int number = 0;
            char first = upper ? 'A' : 'a';
            foreach (char c in letters)
                number = number * 26 + (char.ToLowerInvariant(c) - char.ToLowerInvariant(first) + 1);
            return number;
        }

        private static string NumberToLetters(int number, bool upper)
        {
            char first = upper ? 'A' : 'a';
            string letters = "";
            while (number > 0)
            {
                number--;
                letters = (char)(first + number % 26) + letters;
                number /= 26;
            }
            return letters;
        }
    }
}
