// Stand-in for the maker's shared library (Tallenex.Products), written from the add-in's calls:
// the package the running add-in belongs to, read from its product file.
using System.Xml.Linq;

namespace Tallenex.Products
{
    /// <summary>
    /// The product file: &lt;Product&gt;&lt;Package id name&gt;&lt;Parameter name&gt;..&lt;/Parameter&gt;&lt;/Package&gt;
    /// &lt;Component id name displayName&gt;...&lt;/Component&gt;&lt;/Product&gt;. Until Load is called,
    /// Package and InstalledPackage are null.
    /// </summary>
    public static class CurrentPackage
    {
        public static Package Package { get; private set; }
        public static InstalledProduct InstalledPackage { get; private set; }

        public static void Load(string productFile)
        {
            Package = new Package(XDocument.Load(productFile).Root.Element("Package"));
            InstalledPackage = new InstalledProduct(Package.Definition.Id, productFile);
        }
    }
}
