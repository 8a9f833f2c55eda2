// Stand-in for the host's API (Revit), written from the add-in's calls: the ribbon (panels, push buttons, pulldown buttons, separators) an application builds in OnStartup; images are System.Drawing images here.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
        }

        internal string TabName { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The panel's items in order; a separator stands as a null.
        /// </summary>
        internal IList<RibbonItem> ItemsWithSeparators { get { return _items; } }

        /// <summary>
        /// No check is made for an item name already used in this panel; Revit throws an
        /// ArgumentException for one.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public void AddSeparator()
        {
            _items.Add(null);
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public string Text { get; set; }

        public string ToolTip { get; set; }

        internal abstract RibbonItem CreateItem();
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public System.Drawing.Image Image { get; set; }

        public System.Drawing.Image LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }

        public string AvailabilityClassName { get; set; }

        internal override RibbonItem CreateItem()
        {
            return new PushButton(this);
        }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }

        internal override RibbonItem CreateItem()
        {
            return new PulldownButton(this);
        }
    }

    public abstract class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
        }

        public string Name { get; private set; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

    }

    public abstract class RibbonButton : RibbonItem
    {
        internal RibbonButton(ButtonData data)
            : base(data)
        {
            Image = data.Image;
            LargeImage = data.LargeImage;
        }

        public System.Drawing.Image Image { get; set; }

        public System.Drawing.Image LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data)
            : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }

        public string AssemblyName { get; private set; }

        public string ClassName { get; private set; }

        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _items = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data)
            : base(data)
        {
        }

        /// <summary>
        /// The pulldown's buttons in order; a separator stands as a null.
        /// </summary>
        internal IList<PushButton> ItemsWithSeparators { get { return _items; } }

        /// <summary>
        /// No check is made for a button name already used in this pulldown; Revit throws an
        /// ArgumentException for one.
        /// </summary>
        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton button = new PushButton(buttonData);
            _items.Add(button);
            return button;
        }

        public void AddSeparator()
        {
            _items.Add(null);
        }
    }
}
