// Stand-in for the maker's shared library (Tallenex.Revit.Menu), written from the add-in's calls:
// a description of a ribbon panel that MenuCreator turns into the host's ribbon items.
using System.Collections.Generic;
using System.Drawing;

namespace Tallenex.Revit.Menu
{
    public abstract class MenuItem
    {
    }

    public class Separator : MenuItem
    {
    }

    /// <summary>A push button: the host runs ClassName from AssemblyPath.</summary>
    public class Command : MenuItem
    {
        public string Id { get; private set; }
        public string Text { get; private set; }
        public string AssemblyPath { get; private set; }
        public string ClassName { get; private set; }
        public Bitmap Image { get; private set; }

        public Command(string id, string text, string assemblyPath, string className)
            : this(id, text, assemblyPath, className, null)
        {
        }

        public Command(string id, string text, string assemblyPath, string className, Bitmap image)
        {
            Id = id;
            Text = text;
            AssemblyPath = assemblyPath;
            ClassName = className;
            Image = image;
        }
    }

    /// <summary>A pull-down button holding commands and separators.</summary>
    public class DropDownButton : MenuItem
    {
        public string Id { get; private set; }
        public string Text { get; private set; }
        public Bitmap Image { get; set; }
        public Bitmap LargeImage { get; set; }
        public List<MenuItem> Items { get; private set; }

        public DropDownButton(string id, string text)
        {
            Id = id;
            Text = text;
            Items = new List<MenuItem>();
        }
    }

    public class Panel
    {
        public string Id { get; private set; }
        public string Text { get; private set; }
        public List<DropDownButton> Items { get; private set; }

        public Panel(string id, string text)
        {
            Id = id;
            Text = text;
            Items = new List<DropDownButton>();
        }
    }
}
