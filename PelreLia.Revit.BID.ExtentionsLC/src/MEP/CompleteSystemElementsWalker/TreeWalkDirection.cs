/*
 * Holds a walk direction and maps it to a direction string from SystemGlobalParameters and to
 * Revit connector flow types. Supply keeps Revit's flow sense, and every other value swaps it.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class TreeWalkDirection
    {
        TreeWalkDirection.Direction direction;

        public Direction WalkDirection => direction;

        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;

        }

        /// <summary>
        /// Any value other than Supply, Bidirectional included, yields the return-direction string.
        /// </summary>
        public string GetDirection()
        {
            if(direction == Direction.Supply)
            {
                return SystemGlobalParameters.supplyDirection;
            }
            else
            {
                return SystemGlobalParameters.returnDirection;
            }
        }

        /// <summary>
        /// Supply gives Out and any other value gives In.
        /// </summary>
        public FlowDirectionType GetFlowOut()
        {
            if (direction == Direction.Supply)
            {
                return FlowDirectionType.Out;
            }
            else
            {
                return FlowDirectionType.In;
            }
        }

        /// <summary>
        /// Always the opposite of GetFlowOut for the same direction.
        /// </summary>
        public FlowDirectionType GetFlowIn()
        {
            if (direction == Direction.Supply)
            {
                return FlowDirectionType.In;
            }
            else
            {
                return FlowDirectionType.Out;
            }

        }
        public enum Direction
        {
            Supply,
            Return,
            Bidirectional
        }

    }
}
