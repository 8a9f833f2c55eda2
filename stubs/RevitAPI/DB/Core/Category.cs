// Stand-in for the host's API (Revit), written from the add-in's calls: Category, the document's Categories, CategorySet and CategoryNameMap.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Autodesk.Revit.DB
{
    public class Category
    {
        private readonly Dictionary<int, bool> _visibleInView = new Dictionary<int, bool>();

        internal Category(Document document, BuiltInCategory builtInCategory)
        {
            Document = document;
            BuiltInCategory = builtInCategory;
            Id = new ElementId(builtInCategory);
            Name = NameOf(builtInCategory);
            SubCategories = new CategoryNameMap();
        }

        internal Document Document { get; private set; }

        internal BuiltInCategory BuiltInCategory { get; private set; }

        public ElementId Id { get; private set; }

        public string Name { get; private set; }

        public Category Parent { get; internal set; }

        public CategoryNameMap SubCategories { get; private set; }

        /// <summary>Model and MEP categories take project and shared parameters; views, sheets, lines, grids and levels don't.</summary>
        public bool AllowsBoundParameters
        {
            get
            {
                // This stub decides from a fixed list of built-in categories, as do
                // CanAddSubcategory and HasMaterialQuantities. Revit answers from each category
                // itself, so these lists are not Revit's.
                switch (BuiltInCategory)
                {
                    case BuiltInCategory.OST_Lines:
                    case BuiltInCategory.OST_Levels:
                    case BuiltInCategory.OST_Grids:
                    case BuiltInCategory.OST_AreaBoundaryLines:
                    case BuiltInCategory.OST_Viewports:
                    case BuiltInCategory.OST_Views:
                    case BuiltInCategory.OST_RvtLinks:
                    case BuiltInCategory.INVALID:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool CanAddSubcategory
        {
            get { return AllowsBoundParameters && BuiltInCategory != BuiltInCategory.OST_ProjectInformation && BuiltInCategory != BuiltInCategory.OST_Sheets; }
        }

        public bool HasMaterialQuantities
        {
            get
            {
                switch (BuiltInCategory)
                {
                    case BuiltInCategory.OST_Walls:
                    case BuiltInCategory.OST_Floors:
                    case BuiltInCategory.OST_Ceilings:
                    case BuiltInCategory.OST_Roofs:
                    case BuiltInCategory.OST_StructuralColumns:
                    case BuiltInCategory.OST_StructuralFraming:
                    case BuiltInCategory.OST_StructuralFoundation:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool get_Visible(View view)
        {
            bool visible;
            return view == null || !_visibleInView.TryGetValue(view.Id.IntegerValue, out visible) || visible;
        }

        public void set_Visible(View view, bool visible)
        {
            if (view != null) _visibleInView[view.Id.IntegerValue] = visible;
        }

        public override string ToString() { return Name; }

        /// <summary>The category's display name from its built-in name: OST_MechanicalEquipment gives "Mechanical Equipment".</summary>
        internal static string NameOf(BuiltInCategory category)
        {
            switch (category)
            {
                case BuiltInCategory.OST_DuctCurves: return "Ducts";
                case BuiltInCategory.OST_PipeCurves: return "Pipes";
                case BuiltInCategory.OST_FlexDuctCurves: return "Flex Ducts";
                case BuiltInCategory.OST_FlexPipeCurves: return "Flex Pipes";
                case BuiltInCategory.OST_DuctTerminal: return "Air Terminals";
                case BuiltInCategory.OST_MEPSpaces: return "Spaces";
                case BuiltInCategory.OST_RvtLinks: return "RVT Links";
                case BuiltInCategory.OST_StructConnections: return "Structural Connections";
                case BuiltInCategory.OST_SpecialityEquipment: return "Specialty Equipment";
                case BuiltInCategory.OST_PlaceHolderDucts: return "Duct Placeholders";
                case BuiltInCategory.OST_PlaceHolderPipes: return "Pipe Placeholders";
                case BuiltInCategory.OST_GenericModel: return "Generic Models";
                case BuiltInCategory.OST_DuctAccessory: return "Duct Accessories";
                case BuiltInCategory.OST_PipeAccessory: return "Pipe Accessories";
                case BuiltInCategory.OST_DuctFitting: return "Duct Fittings";
                case BuiltInCategory.OST_PipeFitting: return "Pipe Fittings";
                case BuiltInCategory.OST_CableTrayFitting: return "Cable Tray Fittings";
                case BuiltInCategory.OST_ConduitFitting: return "Conduit Fittings";
                case BuiltInCategory.OST_AreaSchemeLines: return "Area Boundary";
                case BuiltInCategory.INVALID: return "";
            }
            // Revit gives the category's label in the language it runs in. This stub spells an
            // English name from the enum name. For OST_StructuralColumns, the prefix is cut and a
            // space goes before C because it follows lower-case l, giving "Structural Columns".
            // Only the cases above are named by hand.
            string raw = category.ToString();
            if (raw.StartsWith("OST_")) raw = raw.Substring(4);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '_') { sb.Append(' '); continue; }
                if (i > 0 && char.IsUpper(c) && char.IsLower(raw[i - 1])) sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    /// <summary>All categories of a document (doc.Settings.Categories), one object per built-in category.</summary>
    public class Categories : IEnumerable
    {
        private readonly Document _document;
        private readonly Dictionary<BuiltInCategory, Category> _items = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document document)
        {
            _document = document;
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                if (bic != BuiltInCategory.INVALID) _items[bic] = new Category(document, bic);
        }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        [IndexerName("CategoryItem")]
        public Category this[string name] { get { return get_Item(name); } }

        [IndexerName("CategoryItem")]
        public Category this[BuiltInCategory category] { get { return get_Item(category); } }

        public Category get_Item(BuiltInCategory category)
        {
            Category c;
            return _items.TryGetValue(category, out c) ? c : null;
        }

        public Category get_Item(string name)
        {
            return _items.Values.FirstOrDefault(c => c.Name == name);
        }

        public bool Contains(string name) { return get_Item(name) != null; }

        public IEnumerator GetEnumerator() { return _items.Values.GetEnumerator(); }

        public void Dispose() { }
    }

    /// <summary>A category's sub-categories by name.</summary>
    public class CategoryNameMap : IEnumerable
    {
        private readonly SortedDictionary<string, Category> _items = new SortedDictionary<string, Category>();

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Contains(string name) { return _items.ContainsKey(name); }

        public Category get_Item(string name) { Category c; return _items.TryGetValue(name, out c) ? c : null; }

        public bool Insert(string name, Category item)
        {
            if (_items.ContainsKey(name)) return false;
            _items[name] = item;
            return true;
        }

        public IEnumerator GetEnumerator() { return _items.Values.GetEnumerator(); }
    }

    public class CategorySet : IEnumerable, IDisposable
    {
        private readonly List<Category> _items = new List<Category>();

        public CategorySet() { }

        public int Size { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public bool Insert(Category item)
        {
            if (item == null || Contains(item)) return false;
            _items.Add(item);
            return true;
        }

        public bool Contains(Category item) { return item != null && _items.Any(c => c.Id == item.Id); }

        public int Erase(Category item) { return _items.RemoveAll(c => item != null && c.Id == item.Id); }

        public void Clear() { _items.Clear(); }

        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }

        public CategorySetIterator ForwardIterator() { return new CategorySetIterator(_items); }

        public void Dispose() { }
    }

    public class CategorySetIterator : ListIterator
    {
        internal CategorySetIterator(List<Category> items) : base(items) { }
    }
}
