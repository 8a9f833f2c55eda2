/*
 * Data attached to a WinForms tree node: the field name, value and caption it represents, an
 * opening record and a change type, plus a display style. The constructors differ only in how they
 * set the style, and ApplyStyleToNode copies that style onto a node.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PelreLia.Revit.BID.ExtentionsLC.Common.Openings;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify3.Classes
{
    public class TreeViewTag
    {
        public String FieldName;
        public Object FieldValue;
        public String Caption;
        public OpeningInfo OpeningInf;
        public ElementChangeType ChangeType;

        public TreeViewNodeStyle Style = new TreeViewNodeStyle();

        public TreeViewTag()
        { }

        public TreeViewTag(String fieldName, Object fieldValue, String caption = null)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
            Style.TextColor = Color.Black;
        }

        public TreeViewTag(String fieldName, Object fieldValue, String caption, Color color)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
            Style.TextColor = color;
        }

        /// <summary>
        /// The passed style object replaces the default instance and is shared with the caller, not
        /// copied.
        /// </summary>
        public TreeViewTag(String fieldName, Object fieldValue, String caption, TreeViewNodeStyle nodeStyle)
        {
            FieldName = fieldName;
            FieldValue = fieldValue;
            Caption = caption;
            Style = nodeStyle;
        }

        public void ApplyStyleToNode(TreeNode node)
        {
            if (node != null)
                try
                {
                    node.ForeColor = Style.TextColor;
                    // A node is also drawn bold when its change type is None, even if the style's
                    // Bold flag is false.
                    if (Style.Bold || ChangeType == ElementChangeType.None)
                    {
                        // The font comes from node.TreeView, so the node must already be added to
                        // a tree; otherwise the exception is swallowed and only the color set
                        // above remains.
                        node.NodeFont = new Font(node.TreeView.Font, FontStyle.Bold);
                        //----do not remove
                        node.Text = node.Text;
                    }
                }
                catch
                { }
        }
    }
}
