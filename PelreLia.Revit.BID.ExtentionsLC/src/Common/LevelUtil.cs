/*
 * Finds Revit levels for elements and documents. GetLevelName runs a chain of fallbacks in
 * GetLevelOrLevelName that stops at the first level found; only the last fallback yields a bare
 * name rather than a Level. The elevation lookup gathers every level, sorts a copy by elevation
 * and picks an exact, lower or nearest match. The name lookup uses the sorted list and accepts
 * only a unique match. GetLevelByElementInfoCS combines the level resolved by ElementInfoCS with
 * that name lookup. The methods keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.DB.Architecture;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    public static class LevelUtil
    {
        /// <summary>
        /// Prefers the resolved Level's name and falls back to the text taken from the work-plane
        /// parameter; it returns null when neither is found.
        /// </summary>
        public static string GetLevelName(Element element)
        {
            Level level = null;
            string levelName = null;
            LevelUtil.GetLevelOrLevelName(element, out level, out levelName);
            if (level != null)
            {
                return level.Name;
            }
            if (levelName != null)
            {
                return levelName;
            }
            return null;


        }


        /// <summary>
        /// Tries its sources in a fixed order and returns at the first Level found. Only the last
        /// step, the work-plane text, fills levelName. Each id-based step skips an id whose integer
        /// value equals ParameterHelper.IntergerNavigator, and skips an id that does not resolve to
        /// a Level.
        /// </summary>
        private static void GetLevelOrLevelName(Element element, out Level level, out string levelName)
        {
            level = null;
            levelName = null;

            if (element.Level != null)
            {
                level = element.Level;
                return;
            }

            // The family level parameter is checked first; the schedule level, the room level, the
            // host id and the linked element id follow in that order.
            Parameter levelParam = element.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM);
            if (levelParam != null && levelParam.AsElementId().IntegerValue != ParameterHelper.IntergerNavigator)
            {
                Element leveElement = ElementInfoCS.GetElement(element.Document, levelParam.AsElementId());
                if (leveElement != null && leveElement is Level)
                {
                    level = (Level)leveElement;
                    return;
                }
            }

            Parameter schedulelevelParam = element.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM);
            if (schedulelevelParam != null && schedulelevelParam.AsElementId().IntegerValue != ParameterHelper.IntergerNavigator)
            {
                Element leveElement = ElementInfoCS.GetElement(element.Document, schedulelevelParam.AsElementId());
                if (leveElement != null && leveElement is Level)
                {
                    level = (Level)leveElement;
                    return;
                }
            }

            // Rooms expose their own Level property, which is checked here when the steps above
            // found nothing.
            Room room = element as Room;
            if (room != null && room.Level != null)
            {
                level = room.Level;
                return;
            }

            // The host id leads to a level only when the host element itself is a Level; any other
            // host is skipped.
            Parameter hostLevelParam = element.get_Parameter(BuiltInParameter.HOST_ID_PARAM);
            if (hostLevelParam != null && hostLevelParam.AsElementId().IntegerValue != ParameterHelper.IntergerNavigator)
            {
                Element leveElement = ElementInfoCS.GetElement(element.Document, hostLevelParam.AsElementId());
                if (leveElement != null && leveElement is Level)
                {
                    level = (Level)leveElement;
                    return;
                }
            }

            Parameter Affectinghtlevelparam = element.get_Parameter(BuiltInParameter.LINKED_ELEMENT_PARAM);
            if (Affectinghtlevelparam != null && Affectinghtlevelparam.AsElementId().IntegerValue != ParameterHelper.IntergerNavigator)
            {
                Element leveElement = ElementInfoCS.GetElement(element.Document, Affectinghtlevelparam.AsElementId());
                if (leveElement != null && leveElement is Level)
                {
                    level = (Level)leveElement;
                    return;
                }
            }

            // Only this step can leave level null while still returning a name.
            Parameter workPlaneExtParam = element.get_Parameter(BuiltInParameter.FAMILY_WORK_PLANE);
            if (workPlaneExtParam != null)
            {
                string paramValue = workPlaneExtParam.AsString();
                // The level name is taken as the text after the last ':'. For "Level : Level 1"
                // that is "Level 1"; text without a colon is used whole after trimming. A null
                // string leaves levelName null.
                if (paramValue != null)
                {
                    string[] parameterSplit = paramValue.Split(':');
                    levelName = parameterSplit[parameterSplit.Length - 1].Trim();
                }
            }

            return;
        }

        
        /// <summary>
        /// Collects all levels in the document and delegates. The collected list is local, so the
        /// re-sorting done by the private overload is not visible to the caller.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool lookForNearest, Document document, bool takeBotom = false)
        {
            List<Level> basePlaneLevels = LevelUtil.GetAllLevels(document);

            return GetLevelByElevation(elevation, lookForNearest, takeBotom, ref basePlaneLevels);
        }
        /// <summary>
        /// The result keeps collector order, unsorted, unlike GetLevelsFromDocument.
        /// </summary>
        public static List<Level> GetAllLevels(Document document)
        {
            FilteredElementCollector dbCollector = new FilteredElementCollector(document);
            IList<Element> planeLevelsElements = dbCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
            List<Level> basePlaneLevels = new List<Level>();
            foreach (Element element in planeLevelsElements)
            {
                if (element != null)
                {
                    Level planeLevel = element as Level;
                    if (planeLevel != null)
                    {
                        try
                        {
                            basePlaneLevels.Add(planeLevel);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return basePlaneLevels;
        }

        /// <summary>
        /// Resolves in three stages. First an exact match within 0.001 ft. If none is found and
        /// takeBotom is set, the highest level strictly below the elevation, or the nearest level
        /// if none lies below. If still nothing and lookForNearest is set, the nearest level.
        /// Exceptions are swallowed and whatever has been found so far is returned.
        /// </summary>
        static Level GetLevelByElevation(double elevation, bool lookForNearest, bool takeBotom, ref List<Level>
            levelsList)
        {

            Level level = null;
            try
            {
                // The ref list is replaced with a sorted copy, so the caller's variable ends up
                // pointing at levels in ascending elevation order.
                levelsList = (from v in levelsList orderby v.Elevation ascending select v).ToList();
                foreach (Level item in levelsList)
                {
                    if (item != null)
                    {
                        // All matches are walked without stopping, so when several levels lie
                        // within tolerance the highest of them is kept.
                        if (Math.Abs(elevation - item.Elevation) < 0.001) //all the operations counted in feets
                        {
                            level = item;
                        }
                    }
                }
                // With a non-empty list this stage always sets level, which means the
                // lookForNearest stage below then has no effect.
                if ((level == null) && (takeBotom))
                {
                    double minDiff = double.MaxValue;
                    Level bottomLevel = null;
                    foreach (Level item in levelsList)
                    {
                        if (item != null)
                        {
                            //вар1 ищем ближайший независимо от знака
                            double diff = Math.Abs(elevation - item.Elevation);
                            // Strict less-than keeps the earlier, lower level on a tie. With
                            // levels at 0, 8 and 12 and an elevation of 10, level 8 is chosen.
                            if (diff < minDiff)
                            {
                                minDiff = diff;
                                level = item;
                            }

                            //вар2 ищем меньший ближайший 
                            if (elevation - item.Elevation > 0)
                            {
                                // Levels arrive in ascending order, so the last assignment is the
                                // highest level lying strictly below the elevation.
                                bottomLevel = item;
                            }
                        }
                    }
                    // A level below wins over a nearer level above. With levels 0, 9 and 10.5 and
                    // an elevation of 10, the nearest is 10.5 but 9 is returned.
                    if (bottomLevel != null)
                    {
                        level = bottomLevel;
                    }
                }
                //ищем уровень по ближайшей высотной отметке без отклонений 
                if ((level == null) && (lookForNearest))
                {
                    // Nearest by absolute difference; on a tie the lower level is kept because the
                    // list is ascending.
                    double minDiff = double.MaxValue;
                    foreach (Level item in levelsList)
                    {
                        if (item != null)
                        {
                            double diff = Math.Abs(elevation - item.Elevation);
                            if (diff < minDiff)
                            {
                                minDiff = diff;
                                level = item;
                            }
                        }
                    }
                }

            }
            catch
            { 
            }
            return level;
        }


        /// <summary>
        /// Same collection as GetAllLevels, but the result is sorted by ascending elevation.
        /// </summary>
        public static List<Level> GetLevelsFromDocument(Document document)
        {
            FilteredElementCollector dbCollector = new FilteredElementCollector(document);
            IList<Element> planeLevelsElements = dbCollector.OfCategory(BuiltInCategory.OST_Levels).ToElements();
            List<Level> basePlaneLevels = new List<Level>();
            foreach (Element element in planeLevelsElements)
            {
                if (element != null)
                {
                    Level planeLevel = element as Level;
                    if (planeLevel != null)
                    {
                        var elevation = planeLevel.Elevation;
                        try
                    {
                            basePlaneLevels.Add(planeLevel);
                        }
                        catch (Exception e)
                        { 
                        }
                    }
                }
            }
            basePlaneLevels = (from v in basePlaneLevels orderby v.Elevation ascending select v).ToList();
            return basePlaneLevels;
        }

        /// <summary>
        /// The name comparison is exact and case-sensitive.
        /// </summary>
        public static Level GetLevelByName(Document document, string name)
        {
            try
            {
                List<Level> basePlaneLevels = GetLevelsFromDocument(document);
                List<Level> existLevels = basePlaneLevels.Where(item => item.Name == name).ToList();
                // Duplicate names and a missing name both give null; exceptions are logged and
                // also give null.
                if (existLevels.Count == 1)
                {
                    return existLevels[0];
                }
            }
            catch(Exception e)
            {
                ExtentionsLC.Utilities.DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Uses the Level object resolved by ElementInfoCS. When that is null but a level name is
        /// present, it looks the name up in the element's document, which succeeds only for a
        /// unique name.
        /// </summary>
        public static Level GetLevelByElementInfoCS(Element element)
        {
            Level level = null;
            ElementInfoCS elementInfoCS = new ElementInfoCS(element, true);
            level = elementInfoCS.LevelObject;
            if (level == null && !string.IsNullOrEmpty(elementInfoCS.Level))
            {
                level = GetLevelByName(elementInfoCS.Element.Document, elementInfoCS.Level);
            }
            return level;
        }
    

    }
}
