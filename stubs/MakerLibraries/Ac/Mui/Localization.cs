// Stand-in for the maker's shared library (Ac.Mui): the localization of the add-ins' texts.
//
// String tables: each add-in ships its texts as an XML file beside its assembly, named
// "<AssemblyName>.Localization.xml" (for example PelreLia.Revit.BID.ExtentionsLC.Localization.xml),
// in this form:
//
//   <Strings>
//     <String key="messageTerminateOperation">Do you want to stop the operation?</String>
//     <String key="globalCaptionDeletingWallsOf">Deleting wall {0} of {1}</String>
//     <String key="buttonCancel">Cancel</String>
//   </Strings>
//
// A table is read once per assembly, the first time that assembly asks for a text. A key is looked
// up in the calling assembly's table first, then in every table already read. A key found nowhere
// gives the key itself. Texts given arguments are formatted with string.Format ({0}, {1}, ...).
// SetControlsText/SetControlText set a control's Text from the table by the control's Name (a
// control whose name has no text keeps its own), and do the same for the controls it holds, its
// menus and menu items and its grid columns (HeaderText). A user control held by another is
// localized by its own call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Ac.Mui
{
    public static class Localization
    {
        private static readonly object tablesLock = new object();
        private static readonly Dictionary<Assembly, Dictionary<string, string>> tables = new Dictionary<Assembly, Dictionary<string, string>>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(string key)
        {
            return Lookup(key, Assembly.GetCallingAssembly(), null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetString(string key, params object[] args)
        {
            return Lookup(key, Assembly.GetCallingAssembly(), args);
        }

        /// <summary>
        /// Sets the texts of a form or user control and of the controls it holds.
        /// </summary>
        public static void SetControlsText(Control control)
        {
            if (control != null)
                SetTexts(control, control.GetType().Assembly, true);
        }

        /// <summary>
        /// Sets the texts of one control (typically a user control held by a form) and of the
        /// controls it holds.
        /// </summary>
        public static void SetControlText(Control control)
        {
            if (control != null)
                SetTexts(control, control.GetType().Assembly, true);
        }

        private static string Lookup(string key, Assembly assembly, object[] args)
        {
            string text;
            if (!TryGetText(key, assembly, out text))
                return key;
            if (args == null || args.Length == 0)
                return text;
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        private static bool TryGetText(string key, Assembly assembly, out string text)
        {
            text = null;
            if (key == null)
                return false;
            lock (tablesLock)
            {
                Dictionary<string, string> own = GetTable(assembly);
                if (own != null && own.TryGetValue(key, out text))
                    return true;
                foreach (Dictionary<string, string> table in tables.Values)
                {
                    if (table != null && table.TryGetValue(key, out text))
                        return true;
                }
            }
            return false;
        }

        private static Dictionary<string, string> GetTable(Assembly assembly)
        {
            if (assembly == null)
                return null;
            Dictionary<string, string> table;
            if (!tables.TryGetValue(assembly, out table))
            {
                table = ReadTable(assembly);
                tables[assembly] = table;
            }
            return table;
        }

        private static Dictionary<string, string> ReadTable(Assembly assembly)
        {
            try
            {
                if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location))
                    return null;
                string path = Path.Combine(Path.GetDirectoryName(assembly.Location), assembly.GetName().Name + ".Localization.xml");
                if (!File.Exists(path))
                    return null;
                Dictionary<string, string> table = new Dictionary<string, string>();
                foreach (XElement element in XDocument.Load(path).Root.Elements("String"))
                {
                    XAttribute key = element.Attribute("key");
                    if (key != null)
                        table[key.Value] = element.Value;
                }
                return table;
            }
            catch (Exception)
            {
                // An unreadable table counts as no table: its keys give themselves.
                return null;
            }
        }

        private static void SetTexts(Control control, Assembly assembly, bool isRoot)
        {
            string text;
            if (!string.IsNullOrEmpty(control.Name) && TryGetText(control.Name, assembly, out text))
                control.Text = text;

            if (control.ContextMenuStrip != null)
                SetItemTexts(control.ContextMenuStrip.Items, assembly);
            ToolStrip strip = control as ToolStrip;
            if (strip != null)
                SetItemTexts(strip.Items, assembly);
            DataGridView grid = control as DataGridView;
            if (grid != null)
            {
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    if (!string.IsNullOrEmpty(column.Name) && TryGetText(column.Name, assembly, out text))
                        column.HeaderText = text;
                }
            }
            if (isRoot)
            {
                // Context menus the designer created but did not attach to a control.
                foreach (FieldInfo field in control.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(ContextMenuStrip).IsAssignableFrom(field.FieldType))
                    {
                        ContextMenuStrip menu = field.GetValue(control) as ContextMenuStrip;
                        if (menu != null)
                            SetItemTexts(menu.Items, assembly);
                    }
                }
            }

            foreach (Control child in control.Controls)
            {
                if (child is UserControl || child is Form)
                    continue;
                SetTexts(child, assembly, false);
            }
        }

        private static void SetItemTexts(ToolStripItemCollection items, Assembly assembly)
        {
            foreach (ToolStripItem item in items)
            {
                string text;
                if (!string.IsNullOrEmpty(item.Name) && TryGetText(item.Name, assembly, out text))
                    item.Text = text;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null && dropDown.HasDropDownItems)
                    SetItemTexts(dropDown.DropDownItems, assembly);
            }
        }
    }
}
