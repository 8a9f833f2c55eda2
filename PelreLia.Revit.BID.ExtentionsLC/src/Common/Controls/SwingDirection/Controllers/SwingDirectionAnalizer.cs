/*
 * Derives a left or right mark for a door family instance from the IFC predefined type parameter
 * on its type and from the instance's flip state. GetSwingDirection maps the IFC operation string
 * to a SwingDirection, then inverts IsLeft when exactly one of the hand and facing flips is set.
 * GetMark can invert the result once more, depending on the config, and then picks MarkLeft or
 * MarkRight. GetFlip ignores the IFC type and picks a mark from the flip flags alone.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.SwingDirection.Controllers
{
    internal class SwingDirectionAnalizer
    {
        public static string GetMark(FamilyInstance element, Config.SDConfig config)
        {
            // Stays null when the door has no swing direction, unlike GetFlip, which returns an
            // empty string for a null element.
            string swingDirectionMark = null;

            SwingDirection swingDirection = GetSwingDirection(element);
            // The config inversion is applied after the mirror inversion in GetSwingDirection. For
            // example, SingleSwingLeft gives IsLeft false; with only HandFlipped set this becomes
            // true, and with InversedSwingDirection it flips back to false, so MarkRight is
            // returned.
            if (swingDirection.HasSwingDirection && config.InversedSwingDirection)
                swingDirection.IsLeft = !swingDirection.IsLeft;

            if (swingDirection.HasSwingDirection)
                if (swingDirection.IsLeft)
                    swingDirectionMark = config.MarkLeft;
                else
                    swingDirectionMark = config.MarkRight;

            return swingDirectionMark;
        }

        public static string GetFlip(FamilyInstance element, Config.SDConfig config)
        {
            if (element == null)
                return "";

            string flipMark = "";

            // These four branches cover every combination of the two flags. Equal flags (both set
            // or both clear) give MarkLeft, and differing flags give MarkRight, so a non-null
            // element never keeps the empty initial value.
            if (element.HandFlipped && element.FacingFlipped)
                flipMark = config.MarkLeft;
            else if (!element.HandFlipped && !element.FacingFlipped)
                flipMark = config.MarkLeft;
            else if (!element.HandFlipped && element.FacingFlipped)
                flipMark = config.MarkRight;
            else if (element.HandFlipped && !element.FacingFlipped)
                flipMark = config.MarkRight;

            return flipMark;
        }

        public static SwingDirection GetSwingDirection(FamilyInstance element)
        {
            SwingDirection swingOperation = new SwingDirection();

            // The parameter is read from the type (Symbol), not from the instance, so all
            // instances of one type start from the same operation. If the parameter is missing,
            // the defaults stay in place: HasSwingDirection true and IsLeft true.
            Parameter paramOperation = element.Symbol.get_Parameter(BuiltInParameter.IFC_EXPORT_PREDEFINEDTYPE);
            if (paramOperation != null)
            {
                string operation = paramOperation.AsString();
                swingOperation = GetSwingDirectionFromIfcOperation(operation);
            }

            // Если элемент отзеркален, то инвертируем право или левую дверь
            if (swingOperation.HasSwingDirection && element.HandFlipped^element.FacingFlipped)
                swingOperation.IsLeft = !swingOperation.IsLeft;

            return swingOperation;
        }

        /// <summary>
        /// Any string that matches no case, including a null from AsString, falls through and
        /// returns the defaults (HasSwingDirection true, IsLeft true, IsDoubleDoor false). For the
        /// swing cases, names containing Left set IsLeft false and names containing Right set it
        /// true. The sliding cases set IsLeft to match the name.
        /// </summary>
        private static SwingDirection GetSwingDirectionFromIfcOperation(string operation)
        {
            SwingDirection swingOperation = new SwingDirection();
            
            switch (operation)
            {
                case "SingleSwingLeft":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "SingleSwingRight":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = true;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "DoubleDoorSingleSwing":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "DoubleSwingLeft":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "DoubleSwingRight":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = true;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "DoubleDoorDoubleSwing":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "DoubleDoorSingleSwingOppositeLeft":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "DoubleDoorSingleSwingOppositeRight":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = true;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "SlidingToLeft":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = true;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "SlidingToRight":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "DoubleDoorSliding":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                // The folding cases do not assign HasSwingDirection, so it keeps its default of
                // true, and GetMark chooses the mark from IsLeft.
                case "FoldingToLeft":
                    swingOperation.IsLeft = true;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "FoldingToRight":
                    swingOperation.IsLeft = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "DoubleDoorFolding":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "Revolving":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "RollingUp":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "UserDefined":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "NotDefined":
                    swingOperation.HasSwingDirection = false;
                    swingOperation.IsDoubleDoor = false;
                    break;

                case "DoubleDoorSingleSwingLeft":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = false;
                    swingOperation.IsDoubleDoor = true;
                    break;

                case "DoubleDoorSingleSwingRight":
                    swingOperation.HasSwingDirection = true;
                    swingOperation.IsLeft = true;
                    swingOperation.IsDoubleDoor = true;
                    break;
             }

            return swingOperation;

        }

        /// <summary>
        /// A mutable holder whose field defaults matter: unmatched operations, a missing parameter
        /// and the folding cases all rely on them.
        /// </summary>
        public class SwingDirection
        {
            public bool HasSwingDirection = true;
            public bool IsLeft = true;
            public bool IsDoubleDoor = false;
        }

    }
}
