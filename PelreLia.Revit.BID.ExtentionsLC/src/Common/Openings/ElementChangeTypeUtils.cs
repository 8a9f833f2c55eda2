/*
 * Turns ElementChangeType values into the localized captions, colors and tree node styles used to
 * display element changes, and decides which types count as a change. GetName supplies the label
 * text, and NodesWithChanges holds the captions that mark a changed node, so a node's label can be
 * tested against it. GetColor and GetTreeViewNodeStyle color the same five types, Add, Delete,
 * CreateNew, ChangePosition and ChangeDimension, in the same way.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Openings
{
    public static class ElementChangeTypeUtils
    {
        /// <summary>
        /// Uses the same localization keys as GetName for every case except Add and NotFound, plus
        /// the literal "INVALID". The captions are resolved once, when the type is initialized, so
        /// a later change of UI language leaves the old strings here. Example:
        /// GetName(ElementChangeType.INVALID) has no case and falls back to the enum name
        /// "INVALID", which matches the last entry.
        /// </summary>
        public static HashSet<string> NodesWithChanges = new HashSet<string>
        {
             Ac.Mui.Localization.GetString("globalCaptionDelete"),
             Ac.Mui.Localization.GetString("globalCaptionCreateNew"),
             Ac.Mui.Localization.GetString("globalCaptionChangePosition"),
             Ac.Mui.Localization.GetString("globalCaptionChangeDimension"),
             Ac.Mui.Localization.GetString("globalCaptionChangeShape"),
             Ac.Mui.Localization.GetString("globalCaptionChangeHost"),
             Ac.Mui.Localization.GetString("globalCaptionChangeCutOffset"),
             Ac.Mui.Localization.GetString("globalCaptionChangeInsulThick"),
             Ac.Mui.Localization.GetString("globalCaptionUnjoin"),
             "INVALID"
        };

        /// <summary>
        /// Types without a case, such as None or INVALID, fall back to the name of the enum member.
        /// </summary>
        public static string GetName(ElementChangeType changeType)
        {
            switch (changeType)
            {
                case ElementChangeType.Add:
                    return Ac.Mui.Localization.GetString("globalCaptionCreated");

                case ElementChangeType.Delete:
                    return Ac.Mui.Localization.GetString("globalCaptionDelete");

                case ElementChangeType.CreateNew:
                    return Ac.Mui.Localization.GetString("globalCaptionCreateNew");

                case ElementChangeType.ChangePosition:
                    return Ac.Mui.Localization.GetString("globalCaptionChangePosition");

                case ElementChangeType.ChangeDimension:
                    return Ac.Mui.Localization.GetString("globalCaptionChangeDimension");

                case ElementChangeType.NotFound:
                    return Ac.Mui.Localization.GetString("globalCaptionNotFoundInXml");

                case ElementChangeType.ChangeForm:
                    return Ac.Mui.Localization.GetString("globalCaptionChangeShape");

                case ElementChangeType.ChangeHost:
                    return Ac.Mui.Localization.GetString("globalCaptionChangeHost");

                case ElementChangeType.ChangeCutOffset:
                    return Ac.Mui.Localization.GetString("globalCaptionChangeCutOffset");

                case ElementChangeType.ChangeInsulationThickness:
                    return Ac.Mui.Localization.GetString("globalCaptionChangeInsulThick");

                case ElementChangeType.Unjoin:
                    return Ac.Mui.Localization.GetString("globalCaptionUnjoin");
            }
            return changeType + "";
        }

        /// <summary>
        /// Returns true for every type except INVALID, None and NotFound, so Add counts as a change
        /// here.
        /// </summary>
        public static bool IsChangedChangeType(ElementChangeType changeType)
        {
            try
            {
                switch (changeType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                    case ElementChangeType.NotFound:
                        return false;

                    default:
                        return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Same as IsChangedChangeType except that Add also counts as unchanged: Add gives true
        /// there and false here.
        /// </summary>
        public static bool IsChangedChangeTypeJoined(ElementChangeType changeType)
        {
            try
            {
                switch (changeType)
                {
                    case ElementChangeType.INVALID:
                    case ElementChangeType.None:
                    case ElementChangeType.NotFound:
                    case ElementChangeType.Add:
                        return false;

                    default:
                        return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Only the five listed types get their own color. ChangeForm, ChangeHost and every other
        /// type fall back to black, the same as Add.
        /// </summary>
        public static Color GetColor(ElementChangeType changeType)
        {
            switch (changeType)
            {
                case ElementChangeType.Add:
                    return Color.Black;

                case ElementChangeType.Delete:
                    return Color.Red;

                case ElementChangeType.CreateNew:
                    return Color.Green;

                case ElementChangeType.ChangePosition:
                    return Color.Orange;

                case ElementChangeType.ChangeDimension:
                    return Color.Blue;
            }

            return Color.Black;
        }

        /// <summary>
        /// Add is the only type drawn in bold. Types without a case, such as ChangeHost, get the
        /// style just as it was constructed.
        /// </summary>
        public static TreeViewNodeStyle GetTreeViewNodeStyle(ElementChangeType changeType)
        {
            var style = new TreeViewNodeStyle();

            switch (changeType)
            {
                case ElementChangeType.Add:
                    style.Bold = true;
                    style.TextColor = Color.Black;
                    break;

                case ElementChangeType.Delete:
                    style.TextColor = Color.Red;
                    break;

                case ElementChangeType.CreateNew:
                    style.TextColor = Color.Green;
                    break;

                case ElementChangeType.ChangePosition:
                    style.TextColor = Color.Orange;
                    break;

                case ElementChangeType.ChangeDimension:
                    style.TextColor = Color.Blue;
                    break;
            }

            return style;
        }
    }
}
