/*
 * Finds or makes a family type whose section width and height match requested values in Revit
 * internal units. GetOrCreateFamilyType first tests the given symbol, then scans its family with
 * FindFamilySymbolInFamily. Only if no sibling matches does it open a transaction and call
 * CreateNewType, which duplicates the symbol under a name from FormatDefaultName and then writes
 * the sizes through the IDimensionManager. Name uniqueness is checked by IsFamilyTypeNameValid
 * against every symbol in the family, and sizes are compared with DoubleUtilities.IsDoublesEqual.
 * Most methods swallow exceptions and return null or false instead.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public static class FamilySymbolUtilities
    {
        /// <summary>
        /// Returns false for a null or empty name, or for a name with any character from the set
        /// below, optionally showing a message box titled with the component display name;
        /// otherwise returns true. For example "200x300" passes, but "200:300" fails on the colon.
        /// </summary>
        public static bool CheckForValidName(string name, bool showMessage, string messageEmpty, string messageInvalidSymbols)

        {
            if (string.IsNullOrEmpty(name))
            {
                if (showMessage)
                {

                    MessageBox.Show(messageEmpty, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return false;
            }

            char[] invalid = { '\\', ':', ';', '{', '}', '[', ']', '|', '<', '>', '?', '\'', '~' };

            if (-1 < name.IndexOfAny(invalid))
            {
                if (showMessage)
                {
                    MessageBox.Show(messageInvalidSymbols, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Метод для определения Дочернего типа с определенными размерами сечения в семействе
        /// </summary>
        /// <param name="family"></param>
        /// <param name="requiredWidthAPI"></param>
        /// <param name="requiredHeightAPI"></param>
        /// <returns></returns>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double requiredWidthAPI, double requiredHeightAPI, IDimensionManager dimensionManager)
        {
            // Stays null when no symbol has both sizes equal, or when reading a size throws,
            // because the catch below ends the scan silently.
            FamilySymbol fsFound = null;

            try
            {
                foreach (FamilySymbol fs in family.Symbols)
                {
                    double widthAPI = dimensionManager.GetWidthAPI(fs);
                    double heightAPI = dimensionManager.GetHeightAPI(fs);

                    if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, widthAPI) && DoubleUtilities.IsDoublesEqual(requiredHeightAPI, heightAPI))
                    {
                        fsFound = fs;
                        // Stops at the first match, so when sizes are duplicated the earliest
                        // symbol in the family's enumeration order wins.
                        break;
                    }
                }
            }
            catch 
            {
                //exceptions
            }

            return fsFound;
        }

        /// <summary>
        /// Проверка того, соответствует ли FamilySymbol заданным размерам
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="requiredWidthAPI"></param>
        /// <param name="requiredHeightAPI"></param>
        /// <returns></returns>
        public static bool IsDimensionsEqual(FamilySymbol fs, double requiredWidthAPI, double requiredHeightAPI, IDimensionManager dimensionManager)
        {

            // Any failure while reading the sizes counts as not equal.
            try
            {
                double widthAPI = dimensionManager.GetWidthAPI(fs);
                double heightAPI = dimensionManager.GetHeightAPI(fs);

                if (DoubleUtilities.IsDoublesEqual(requiredWidthAPI, widthAPI) && DoubleUtilities.IsDoublesEqual(requiredHeightAPI, heightAPI))
                {
                    return true;
                }
            }
            catch
            {
                //exceptions
            }

            return false;
        }

        /// <summary>
        /// Метод для создания Дочернего типа с определенными размерами сечения
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="width"></param>
        /// <param name="heigth"></param>
        /// <returns></returns>
        public static FamilySymbol GetOrCreateFamilyType(FamilySymbol fs, double width, double heigth, IDimensionManager dimensionManager)
        {
            FamilySymbol retFamilySymbol = null;

            try
            {
                // A null input symbol gives null without touching the document.
                if (fs != null)
                {
                    //если тот же, что и был 
                    if(IsDimensionsEqual(fs, width, heigth, dimensionManager))
                    {
                        // The symbol already has the requested sizes, so it is returned as is and
                        // no transaction is opened.
                        return fs;
                    }
                    //если есть уже имеющийся
                    retFamilySymbol = FindFamilySymbolInFamily(fs.Family, width, heigth, dimensionManager);

                    //если нету - создаем новый
                    if (retFamilySymbol == null)
                    {
                        // CreateNewType starts a SubTransaction, which needs this enclosing
                        // transaction. The commit is still reached when creation fails, because
                        // CreateNewType catches its own exceptions and returns null.
                        GlobalTransaction.StartTransaction();
                        retFamilySymbol = CreateNewType(fs, width, heigth, dimensionManager);
                        GlobalTransaction.CommitTransaction();
                    }
                }
            }
            catch 
            {
                //exceptions
            }

            return retFamilySymbol;
        }

        /// <summary>
        /// Создание нового типа
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="widthAPI"></param>
        /// <param name="heigthAPI"></param>
        /// <returns></returns>
        public static FamilySymbol CreateNewType(FamilySymbol fs, double widthAPI, double heigthAPI, IDimensionManager dimensionManager)
        {
            FamilySymbol retFamilySymbol = null;

            try
            {
                if (fs != null)
                {
                    var doc = fs.Document;
                    // The duplicate is grouped in a SubTransaction inside the transaction the
                    // caller must already have open.
                    var st = new SubTransaction(doc);
                    st.Start();

                    //проверяем имя
                    string name = FormatDefaultName(fs, widthAPI, heigthAPI, dimensionManager);
                    // FormatDefaultName already returns an unused name, so the else branch only
                    // runs if the name is taken by the time of this check. It then tries "200x300
                    // 1", "200x300 2" and so on until one is free.
                    if (IsFamilyTypeNameValid(name, fs.Family))
                    {
                        retFamilySymbol = (FamilySymbol)fs.Duplicate(name);

                    }
                    else //если что то придумываем
                    {
                        int i = 1;
                        string newName = name;
                        newName += " " + i;
                        while (!IsFamilyTypeNameValid(newName, fs.Family))
                        {
                            newName = name;
                            ++i;
                            newName += " " + i;
                        }
                        retFamilySymbol = (FamilySymbol)fs.Duplicate(newName);
                    }

                    // A failed commit is ignored, and the sizes below are still written.
                    try
                    {
                        st.Commit();
                    }
                    catch
                    {
                        //exceptions
                    }
                    //устанавливаем размеры
                    dimensionManager.SetWidthAPI(retFamilySymbol, widthAPI);
                    // The sizes are written after the subtransaction commit, so these changes fall
                    // under the caller's outer transaction.
                    dimensionManager.SetHeightAPI(retFamilySymbol, heigthAPI);
                }
            }
            catch
            {
                //exceptions
            }

            return retFamilySymbol;
        }

        /// <summary>
        /// Создание имени для нового типа семейства
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="widthAPI"></param>
        /// <param name="heightAPI"></param>
        /// <returns></returns>
        public static string FormatDefaultName(FamilySymbol fs, double widthAPI, double heightAPI, IDimensionManager dimensionManager)
        {
            // Builds "widthxheight" from both sizes, converted from internal units by MyUnit into
            // millimetres, or into decimal inches for imperial documents. For example, 200 mm by
            // 300 mm gives "200x300".
            int decimalPlaces = MyUnit.GetDispalyUnitRounding(GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document);

            double width = MyUnit.ConvertFromApiWithRounding(widthAPI, GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document, true, false);

            double height = MyUnit.ConvertFromApiWithRounding(heightAPI, GetLengthDisplayUnitType(fs), UnitType.UT_Length, fs.Document, true, false);

            string strW = width.ToString();
            string strH = height.ToString();
            // Comma decimal separators from the current culture become points, so 12,5 appears as
            // 12.5 in the name.
            strW = strW.Replace(",", ".");
            strH = strH.Replace(",", ".");
            string retName = "";
            retName = strW + "x" + strH;
            // If the name is taken, a counter starting at 1 is appended: "200x300 1", then
            // "200x300 2", until no symbol in the family uses it.
            if (!IsFamilyTypeNameValid(retName, fs.Family))
            {
                int i = 1;
                string newName = retName;
                newName += " " + i;
                while (!IsFamilyTypeNameValid(newName, fs.Family))
                {
                    newName = retName;
                    ++i;
                    newName += " " + i;
                }
                retName = newName;
            }

            return retName;
        }

        /// <summary>
        /// Chooses decimal inches only when the document's display unit system is imperial. It
        /// returns millimetres in every other case, including when reading that system throws.
        /// </summary>
        private static DisplayUnitType GetLengthDisplayUnitType(FamilySymbol fs)
        {
            try
            {
                DisplayUnit displayUnitSystem = fs.Document.DisplayUnitSystem;
                if (displayUnitSystem == DisplayUnit.IMPERIAL)
                {
                    return DisplayUnitType.DUT_DECIMAL_INCHES;
                }
            }
            catch
            {

            }

            return DisplayUnitType.DUT_MILLIMETERS;
        }

        /// <summary>
        /// Сравнение типов
        /// </summary>
        /// <param name="name"></param>
        /// <param name="assemblyF"></param>
        /// <returns></returns>
        public static bool IsFamilyTypeNameValid(string name, Family assemblyF)
        {
            // Returns true only when no symbol in the family already has exactly this name
            // (case-sensitive). It does not check for invalid characters; CheckForValidName does
            // that.
            foreach (FamilySymbol fs in assemblyF.Symbols)
            {
                if (fs.Name == name)
                {
                    return false;
                }

            }
            return true;
        }
    }
}
