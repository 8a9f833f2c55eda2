// Stand-in for the maker's shared library (Tallenex.Products), written from the add-in's calls:
// the component (add-in) that is running, read from its product file, and its main ribbon image.
using System.Drawing;
using System.Xml.Linq;

namespace Tallenex.Products
{
    public static class CurrentComponent
    {
        public static Component Component { get; private set; }
        public static InstalledProduct InstalledComponent { get; private set; }

        public static void Load(string productFile)
        {
            Component = new Component(XDocument.Load(productFile).Root.Element("Component"));
            InstalledComponent = new InstalledProduct(Component.Definition.Id, productFile);
        }

        /// <summary>Gives the component's main button a 16 and a 32 pixel image showing the first letter of its display name.</summary>
        public static void SetBitmapForMainButton(Tallenex.Revit.Menu.DropDownButton button)
        {
            button.Image = DrawInitial(16);
            button.LargeImage = DrawInitial(32);
        }

        private static Bitmap DrawInitial(int size)
        {
            string text = string.IsNullOrEmpty(Component.DisplayName) ? "?" : Component.DisplayName.Substring(0, 1);
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, size / 2f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.Clear(Color.SteelBlue);
                graphics.DrawString(text, font, Brushes.White, new RectangleF(0, 0, size, size), format);
            }
            return bitmap;
        }
    }
}
