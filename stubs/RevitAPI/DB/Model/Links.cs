// Stand-in for the host's API (Revit), written from the add-in's calls: linked models. A link type names another
// model file (path relative to the model file); opening the model opens that file as a linked document, which the
// host lists among the application's documents (the add-in finds it there by the link type's name, its title).
// A link instance places it: its transform comes from its location, as for any instance.
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>&lt;Element class="RevitLinkType" name="Arch" category="OST_RvtLinks" path="arch.xml"/&gt;</summary>
    public class RevitLinkType : ElementType
    {
        internal string Path;

        protected internal RevitLinkType() { }

        protected internal override void ReadXml(XElement e)
        {
            base.ReadXml(e);
            Path = (string)e.Attribute("path");
        }

        protected internal override void WriteXml(XElement e)
        {
            base.WriteXml(e);
            if (Path != null) e.SetAttributeValue("path", Path);
        }
    }

    /// <summary>&lt;Element class="RevitLinkInstance" name="Arch" category="OST_RvtLinks" type="(link type)"&gt;&lt;Location point="0,0,0" rotation="0"/&gt;&lt;/Element&gt;</summary>
    public class RevitLinkInstance : Instance
    {
        protected internal RevitLinkInstance() { }
    }
}
