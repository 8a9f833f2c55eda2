// Stand-in for the maker's shared library (Tallenex.Products), written from the add-in's calls:
// the parts of a product definition read from the product file that ships beside the add-in.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Tallenex.Products
{
    /// <summary>Id and name of a package or component.</summary>
    public class Definition
    {
        public string Id { get; private set; }
        public string Name { get; private set; }

        internal Definition(XElement element)
        {
            Id = (string)element.Attribute("id");
            Name = (string)element.Attribute("name");
        }
    }

    /// <summary>Named values of a package or component: &lt;Parameter name="..."&gt;value&lt;/Parameter&gt;.</summary>
    public class Parameters
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal Parameters(XElement element)
        {
            foreach (XElement parameter in element.Elements("Parameter"))
                values[(string)parameter.Attribute("name")] = parameter.Value;
        }

        /// <summary>The parameter's value, or an empty string when the product does not define it.</summary>
        public string GetValue(string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : "";
        }
    }

    /// <summary>A package or component found installed: the product file it was read from.</summary>
    public class InstalledProduct
    {
        public string Id { get; private set; }
        public string ProductFile { get; private set; }

        internal InstalledProduct(string id, string productFile)
        {
            Id = id;
            ProductFile = productFile;
        }
    }

    public class Package
    {
        public Definition Definition { get; private set; }
        public Parameters Parameters { get; private set; }

        internal Package(XElement element)
        {
            Definition = new Definition(element);
            Parameters = new Parameters(element);
        }
    }

    public class Component
    {
        public Definition Definition { get; private set; }
        public string DisplayName { get; private set; }
        public Parameters Parameters { get; private set; }

        internal Component(XElement element)
        {
            Definition = new Definition(element);
            DisplayName = (string)element.Attribute("displayName") ?? Definition.Name;
            Parameters = new Parameters(element);
        }
    }
}
