using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Forms;


namespace PelreLia.Revit.BID.ExtentionsLC.MEP.SystemElementsWalker
{
    /// <summary>
    /// Направление обхода
    /// </summary>
    public class TreeWalkDirection
    {
        /// <summary>
        /// Возможные направления обхода
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// От ввода
            /// </summary>
            Supply = 0,
            /// <summary>
            /// К выводу
            /// </summary>
            Return = 1,
            /// <summary>
            /// Без разницы, неопределено
            /// </summary>
            Bidirectional = 2
        }

        /// <summary>
        /// Направление обхода
        /// </summary>
         private Direction direction;

        /// <summary>
        /// Направление обхода
        /// </summary>
        public Direction WalkDirection
        {
            get
            {
                return direction;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="direction">Направление обхода</param>
        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Свойство направления
        /// </summary>
        /// <returns>Направление</returns>
        public string GetDirection()
        {
            // Only Supply maps to the supply value. Return and Bidirectional both map to the
            // return value.
            return (direction == Direction.Supply) ? SystemGlobalParameters.supplyDirection : SystemGlobalParameters.returnDirection ;
        }
        
        /// <summary>
        /// Свойство направления воды
        /// </summary>
        /// <returns>Направление воды</returns>
        public FlowDirectionType GetFlowOut()
        {
            // The connector flow to follow when leaving an element: Out for Supply. Return and
            // Bidirectional both give In.
            return (direction == Direction.Supply) ? FlowDirectionType.Out : FlowDirectionType.In;
        }
        
        /// <summary>
        /// Свойство направления воды
        /// </summary>
        /// <returns>Направление воды</returns>
        public FlowDirectionType GetFlowIn()
        {
            // The opposite of GetFlowOut. Here too Bidirectional is treated as Return.
            return (direction == Direction.Supply) ? FlowDirectionType.In : FlowDirectionType.Out;
        }
    }
}
