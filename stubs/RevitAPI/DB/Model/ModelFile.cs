// Stand-in for the host's API (Revit), written from the add-in's calls: the model file, a small XML format of the stand-in's own that Document.Open reads and Save/SaveAs write.
//
// <Model title="Office" units="METRIC" activeView="20">
//   <ProjectPosition eastWest="0" northSouth="0" elevation="0" angle="0"/>
//   <VolumeCalculation roomAreaBoundaryLocation="Center"/>   (optional; WallFinish by default)
//   <FormatOptions unitType="UT_Length" units="DUT_MILLIMETERS"/>
//   <Binding name="Fire Rating" guid="..." type="Text" kind="Instance" group="PG_DATA" categories="OST_Walls OST_Doors"/>
//   <Element id="5" class="Wall" name="Basic Wall" category="OST_Walls" type="3" level="2">
//     <Location curve="0,0,0;10,0,0"/>            (a line; a third point "x,y,z" on the curve makes an arc)
//     <Parameter name="Mark" builtin="ALL_MODEL_MARK" storage="String">A1</Parameter>
//   </Element>
//   <Element id="7" class="FamilyInstance" ...><Location point="1,2,0" rotation="0"/></Element>
//   <Element id="6" class="Family" ...><InstanceParameter name="Flow" storage="Double">0</InstanceParameter></Element>   (every instance gets it)
//   <Schema guid="..." name="Notes"><Field name="Text" type="String"/></Schema>   (extensible storage, see StorageXml)
//   <Element id="1" class="ProjectInfo" ...><Entity schema="guid"><Field name="Text">note</Field></Entity></Element>
//   <Element id="8" class="RevitLinkType" name="Arch" category="OST_RvtLinks" path="arch.xml"/>   (a linked model, see Links.cs)
//   <Element id="9" class="RevitLinkInstance" name="Arch" category="OST_RvtLinks" type="8"><Location point="0,0,0" rotation="0"/></Element>
// </Model>
//
// Lengths are in feet and angles in radians (the host's internal units). `class` is the kind's name inside
// Autodesk.Revit.DB (or a sub-namespace: "Mechanical.Space"); optional attributes: ownerView, uniqueId; a
// parameter's optional `type` (ParameterType, e.g. Length, Area, YesNo) and `readonly="true"`. Kinds read and
// write their own extra attributes and child elements (Element.ReadXml/WriteXml).

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>The extensible-storage schemas the model holds (declared in its file or of entities set on its elements).</summary>
        internal readonly System.Collections.Generic.HashSet<Guid> StoredSchemas = new System.Collections.Generic.HashSet<Guid>();

        /// <summary>The documents of the model's links (read-only: no transaction opens in them and they are never saved from here).</summary>
        internal readonly System.Collections.Generic.List<Document> LinkedDocuments = new System.Collections.Generic.List<Document>();

        /// <summary>Reads a model file.</summary>
        public static Document Open(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("The model file does not exist.", path);
            XElement root = XDocument.Load(path).Root;
            Document doc = new Document((bool?)root.Attribute("family") ?? false);
            doc.PathName = Path.GetFullPath(path);
            doc.Title = (string)root.Attribute("title") ?? Path.GetFileNameWithoutExtension(path);
            if (doc.IsFamilyDocument) doc.FamilyManager = new FamilyManager();
            if (root.Attribute("uid") != null) doc.UniqueIdPrefix = (string)root.Attribute("uid");
            doc.DisplayUnitSystem = ParseEnum((string)root.Attribute("units"), DisplayUnit.METRIC);
            doc.ProjectUnit = new ProjectUnit(doc.DisplayUnitSystem);
            doc.ActiveViewId = new ElementId((int?)root.Attribute("activeView") ?? -1);

            XElement position = root.Element("ProjectPosition");
            if (position != null)
                doc.ActiveProjectLocation.Position = new ProjectPosition(Num(position, "eastWest"), Num(position, "northSouth"), Num(position, "elevation"), Num(position, "angle"));

            XElement volume = root.Element("VolumeCalculation");
            if (volume != null)
                doc.Settings.VolumeCalculationSetting.VolumeCalculationOptions.RoomAreaBoundaryLocation =
                    ParseEnum((string)volume.Attribute("roomAreaBoundaryLocation"), BoundaryLocationType.WallFinish);

            foreach (XElement fo in root.Elements("FormatOptions"))
                doc.ProjectUnit.set_FormatOptions(ParseEnum((string)fo.Attribute("unitType"), UnitType.UT_Undefined),
                    new FormatOptions(ParseEnum((string)fo.Attribute("units"), DisplayUnitType.DUT_GENERAL)));

            foreach (XElement b in root.Elements("Binding")) doc.ReadBinding(b);
            foreach (XElement schema in root.Elements("Schema")) EntityStore.Hold(doc, StorageXml.ReadSchema(schema).GUID);

            ProjectInfo defaultInfo = doc.ProjectInformation;
            if (defaultInfo != null) doc._elements.Remove(defaultInfo.Id.IntegerValue);
            doc._nextId = 1;
            foreach (XElement x in root.Elements("Element")) doc.ReadElement(x);
            doc.EnsureProjectInfo();
            foreach (FamilyInstance fi in doc.AllElements.OfType<FamilyInstance>().ToList())
                Family.GiveInstanceParameters(fi);
            foreach (RevitLinkType link in doc.AllElements.OfType<RevitLinkType>().Where(t => t.Path != null))
            {
                Document linked = Open(Path.Combine(Path.GetDirectoryName(doc.PathName), link.Path));
                linked.IsLinkedDocument = true;
                doc.LinkedDocuments.Add(linked);
            }
            return doc;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has never been saved: use SaveAs.");
            Write(PathName);
            IsModified = false;
        }

        public void SaveAs(string filepath)
        {
            // An existing file at filepath is overwritten without a check in this stub, unlike
            // Revit, whose SaveAs throws when the file already exists unless SaveAsOptions allow
            // overwriting.
            PathName = Path.GetFullPath(filepath);
            Title = Path.GetFileNameWithoutExtension(filepath);
            Save();
        }

        private void ReadBinding(XElement b)
        {
            string name = (string)b.Attribute("name");
            ParameterType type = ParseEnum((string)b.Attribute("type"), ParameterType.Text);
            BuiltInParameterGroup group = ParseEnum((string)b.Attribute("group"), BuiltInParameterGroup.PG_DATA);
            Definition definition = b.Attribute("guid") != null
                ? (Definition)new ExternalDefinition(name, new Guid((string)b.Attribute("guid")), type, true, null, "")
                : new InternalDefinition(name, BuiltInParameter.INVALID, type, group);
            CategorySet categories = new CategorySet();
            foreach (string c in ((string)b.Attribute("categories") ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                categories.Insert(Settings.Categories.get_Item(ParseEnum(c, BuiltInCategory.INVALID)));
            Binding binding = (string)b.Attribute("kind") == "Type" ? (Binding)new TypeBinding(categories) : new InstanceBinding(categories);
            ParameterBindings.Insert(definition, binding, group);
        }

        private void ReadElement(XElement x)
        {
            string className = (string)x.Attribute("class") ?? "Element";
            Type type = typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + className);
            if (type == null || !typeof(Element).IsAssignableFrom(type))
                throw new InvalidDataException("Unknown element class \"" + className + "\" in the model file.");
            Element e = (Element)Activator.CreateInstance(type, true);
            e.SetNameSilently((string)x.Attribute("name") ?? "");
            e.SetCategory(ParseEnum((string)x.Attribute("category"), BuiltInCategory.INVALID));
            e.TypeId = new ElementId((int?)x.Attribute("type") ?? -1);
            e.LevelId = new ElementId((int?)x.Attribute("level") ?? -1);
            e.OwnerViewId = new ElementId((int?)x.Attribute("ownerView") ?? -1);
            e.StoredUniqueId = (string)x.Attribute("uniqueId");

            XElement location = x.Element("Location");
            if (location != null) e.Location = ReadLocation(location);

            AddElement(e, (int)x.Attribute("id"));

            foreach (XElement p in x.Elements("Parameter")) ReadParameter(e, p);
            foreach (XElement entity in x.Elements("Entity")) EntityStore.Load(e, StorageXml.ReadEntity(entity));
            e.ReadXml(x);
        }

        /// <summary>Reads a &lt;Parameter&gt; (or a family's &lt;InstanceParameter&gt;) onto the element: a bound project parameter of that name takes its value, else it is added.</summary>
        internal static void ReadParameter(Element e, XElement p)
        {
            string name = (string)p.Attribute("name");
            BuiltInParameter bip = ParseEnum((string)p.Attribute("builtin"), BuiltInParameter.INVALID);
            StorageType st = ParseEnum((string)p.Attribute("storage"), StorageType.String);
            // A parameter with no value is written empty.
            object value = st != StorageType.String && p.Value.Length == 0 ? null : Parameter.Parse(st, p.Value);
            Parameter bound = bip == BuiltInParameter.INVALID ? e.get_Parameter(name) : null;
            Parameter parameter;
            if (bound != null)
            {
                bound.Load(value);
                parameter = bound;
            }
            else
            {
                ParameterType pt = p.Attribute("type") != null
                    ? ParseEnum((string)p.Attribute("type"), ParameterType.Text)
                    : Parameter.DefaultTypeOf(bip, st);
                parameter = e.AddParameter(name ?? LabelUtils.GetLabelFor(bip), bip, st, value, pt);
            }
            parameter.IsReadOnly = (bool?)p.Attribute("readonly") ?? false;
        }

        private static Location ReadLocation(XElement location)
        {
            if (location.Attribute("point") != null)
                return new LocationPoint(Point((string)location.Attribute("point")), Num(location, "rotation"));
            string[] points = ((string)location.Attribute("curve") ?? "").Split(';');
            if (points.Length == 2) return new LocationCurve(Line.CreateBound(Point(points[0]), Point(points[1])));
            if (points.Length == 3) return new LocationCurve(Arc.Create(Point(points[0]), Point(points[1]), Point(points[2])));
            return null;
        }

        private void Write(string path)
        {
            XElement root = new XElement("Model", new XAttribute("title", Title ?? ""));
            if (IsFamilyDocument) root.Add(new XAttribute("family", true));
            root.Add(new XAttribute("units", DisplayUnitSystem.ToString()));
            root.Add(new XAttribute("uid", UniqueIdPrefix));
            if (ActiveViewId != ElementId.InvalidElementId) root.Add(new XAttribute("activeView", ActiveViewId.IntegerValue));
            ProjectPosition pp = ActiveProjectLocation.Position;
            root.Add(new XElement("ProjectPosition", new XAttribute("eastWest", pp.EastWest), new XAttribute("northSouth", pp.NorthSouth),
                new XAttribute("elevation", pp.Elevation), new XAttribute("angle", pp.Angle)));
            root.Add(new XElement("VolumeCalculation",
                new XAttribute("roomAreaBoundaryLocation", Settings.VolumeCalculationSetting.VolumeCalculationOptions.RoomAreaBoundaryLocation)));
            foreach (UnitType ut in Enum.GetValues(typeof(UnitType)))
                if (ut >= 0)
                    root.Add(new XElement("FormatOptions", new XAttribute("unitType", ut), new XAttribute("units", ProjectUnit.get_FormatOptions(ut).Units)));
            foreach (var kv in ParameterBindings.Items)
            {
                ElementBinding eb = kv.Value as ElementBinding;
                XElement b = new XElement("Binding", new XAttribute("name", kv.Key.Name));
                ExternalDefinition ext = kv.Key as ExternalDefinition;
                if (ext != null) b.Add(new XAttribute("guid", ext.GUID));
                b.Add(new XAttribute("type", kv.Key.ParameterType), new XAttribute("kind", kv.Value is TypeBinding ? "Type" : "Instance"),
                    new XAttribute("group", kv.Key.ParameterGroup),
                    new XAttribute("categories", eb == null ? "" : string.Join(" ", eb.Categories.Cast<Category>().Select(c => c.BuiltInCategory.ToString()))));
                root.Add(b);
            }
            foreach (Schema schema in StoredSchemas.Select(Schema.Lookup).Where(sc => sc != null)) root.Add(StorageXml.WriteSchema(schema));
            foreach (Element e in AllElements) root.Add(WriteElement(e));
            new XDocument(root).Save(path);
        }

        private XElement WriteElement(Element e)
        {
            string ns = e.GetType().Namespace ?? "";
            string className = ns.Length > "Autodesk.Revit.DB".Length ? ns.Substring("Autodesk.Revit.DB.".Length) + "." + e.GetType().Name : e.GetType().Name;
            XElement x = new XElement("Element", new XAttribute("id", e.Id.IntegerValue), new XAttribute("class", className), new XAttribute("name", e.Name ?? ""));
            if (e.BuiltInCategory != BuiltInCategory.INVALID) x.Add(new XAttribute("category", e.BuiltInCategory));
            if (e.TypeId != ElementId.InvalidElementId) x.Add(new XAttribute("type", e.TypeId.IntegerValue));
            if (e.LevelId != ElementId.InvalidElementId) x.Add(new XAttribute("level", e.LevelId.IntegerValue));
            if (e.OwnerViewId != ElementId.InvalidElementId) x.Add(new XAttribute("ownerView", e.OwnerViewId.IntegerValue));
            if (e.StoredUniqueId != null) x.Add(new XAttribute("uniqueId", e.StoredUniqueId));
            LocationPoint lp = e.Location as LocationPoint;
            LocationCurve lc = e.Location as LocationCurve;
            if (lp != null)
                x.Add(new XElement("Location", new XAttribute("point", Location.Text(lp.Point)), new XAttribute("rotation", lp.Rotation)));
            else if (lc != null && lc.Curve != null)
            {
                string curve = LocationCurve.CurveText(lc.Curve);
                if (!(lc.Curve is Line)) curve += ";" + Location.Text(lc.Curve.Evaluate(0.5, true));
                x.Add(new XElement("Location", new XAttribute("curve", curve)));
            }
            foreach (Parameter p in e.ParameterList)
            {
                XElement px = new XElement("Parameter", new XAttribute("name", p.Definition.Name));
                if (p.BuiltIn != BuiltInParameter.INVALID) px.Add(new XAttribute("builtin", p.BuiltIn));
                px.Add(new XAttribute("storage", p.StorageType), new XAttribute("type", p.Definition.ParameterType));
                if (p.IsReadOnly) px.Add(new XAttribute("readonly", true));
                px.Value = p.ValueText;
                x.Add(px);
            }
            foreach (Entity entity in EntityStore.Of(e)) x.Add(StorageXml.WriteEntity(entity));
            e.WriteXml(x);
            return x;
        }

        private static T ParseEnum<T>(string text, T fallback) where T : struct
        {
            T value;
            return text != null && Enum.TryParse(text.Trim(), out value) ? value : fallback;
        }

        private static double Num(XElement x, string attribute)
        {
            string text = (string)x.Attribute(attribute);
            return text == null ? 0.0 : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static XYZ Point(string text)
        {
            double[] c = text.Split(',').Select(s => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(c[0], c[1], c[2]);
        }
    }
}
