/*
 * Plain holder for a tree node's image key, bold flag and text color, which defaults to black.
 */
using System;
using System.Drawing;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes
{
    public class TreeViewNodeStyle
    {
        public String ImageKey;
        public Boolean Bold;
        public Color TextColor = Color.Black;
        public TreeViewNodeStyle()
        { }
    }
}
