using System.Drawing;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls
{
    /// <summary>
    /// Tag of a node of the category/type browser trees: the category, the family or type the
    /// node stands for, and the type's preview image once read.
    /// </summary>
    public class TreeNodeTagInfo
    {
        public ElementId CategoryId;
        public ElementId TypeId;
        public Image PreviewImage;

        public TreeNodeTagInfo(ElementId categoryId, ElementId typeId, Image previewImage)
        {
            CategoryId = categoryId;
            TypeId = typeId;
            PreviewImage = previewImage;
        }
    }
}
