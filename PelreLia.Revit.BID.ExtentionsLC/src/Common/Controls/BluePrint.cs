/*
 * Holds three section views of one subject, front, side and top, as a plain data object. The
 * properties read and write the fields with no checks, so any view may be null.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    public class BluePrint
    {
        private ViewSection viewFront;
        private ViewSection viewSide;
        private ViewSection viewTop;

        public ViewSection ViewFront
        {
            get { return viewFront; }
            set { viewFront = value; }
        }

        public ViewSection ViewSide
        {
            get { return viewSide; }
            set { viewSide = value; }
        }

        public ViewSection ViewTop
        {
            get { return viewTop; }
            set { viewTop = value; }
        }

        public BluePrint(ViewSection viewFront, ViewSection viewSide, ViewSection viewTop)
        {
            this.ViewFront = viewFront;
            this.ViewSide = viewSide;
            this.ViewTop = viewTop;
        }

        /// <summary>
        /// Leaves all three views null until the properties are set.
        /// </summary>
        public BluePrint()
        {
            
        }
    }
}
