using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Forms
{
    /// <summary>
    /// Lets the user pick one image of a resource set; each image is listed under its resource
    /// key, in the given order (keys not in the order follow by name).
    /// </summary>
    public partial class FormShowImages : Form
    {
        public FormShowImages()
        {
            InitializeComponent();
        }

        /// <param name="resource">the resources holding the images</param>
        /// <param name="imageSize">the size the images are shown in</param>
        /// <param name="selectedKey">the key of the image selected first</param>
        /// <param name="showText">show each image's key under it</param>
        /// <param name="sort">the keys in the order to list them; null keeps the name order</param>
        public FormShowImages(ResourceManager resource, Size imageSize, string selectedKey, bool showText, List<string> sort)
            : this()
        {
            imageList.ImageSize = new Size(Math.Max(16, Math.Min(256, imageSize.Width)), Math.Max(16, Math.Min(256, imageSize.Height)));

            SortedDictionary<string, Image> images = new SortedDictionary<string, Image>();
            if (resource != null)
            {
                ResourceSet resourceSet = resource.GetResourceSet(CultureInfo.CurrentCulture, true, true);
                foreach (DictionaryEntry entry in resourceSet)
                {
                    Image image = entry.Value as Image;
                    if (image != null)
                    {
                        images[entry.Key.ToString()] = image;
                    }
                }
            }

            List<string> keys = new List<string>();
            if (sort != null)
            {
                foreach (string key in sort)
                {
                    if (images.ContainsKey(key) && !keys.Contains(key))
                    {
                        keys.Add(key);
                    }
                }
            }
            foreach (string key in images.Keys)
            {
                if (!keys.Contains(key))
                {
                    keys.Add(key);
                }
            }

            foreach (string key in keys)
            {
                imageList.Images.Add(key, images[key]);
                ListViewItem item = new ListViewItem(showText ? key : "") { ImageKey = key, Name = key };
                ListViewImages.Items.Add(item);
                if (key == selectedKey)
                {
                    item.Selected = true;
                    item.Focused = true;
                }
            }
        }

        /// <summary>
        /// The selected image, or null when none is selected.
        /// </summary>
        public Image GetImage()
        {
            if (ListViewImages.SelectedItems.Count == 0)
            {
                return null;
            }
            string key = ListViewImages.SelectedItems[0].ImageKey;
            return imageList.Images.ContainsKey(key) ? imageList.Images[key] : null;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (ListViewImages.SelectedItems.Count == 0)
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ListViewImages_DoubleClick(object sender, EventArgs e)
        {
            buttonOk_Click(sender, e);
        }
    }
}
