/*
 * Reads element lengths using candidate parameter names kept in a resource string. Also turns the
 * images held by a ResourceManager into ListView items backed by a matching ImageList, and picks a
 * ResourceManager by base name. GetLengthByName wraps the nullable lookup and turns a missing
 * length into zero. Errors are logged through DebugUtilities and become zero or null results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    public class ResourcesUtilities
    {
        public static double GetLengthByName(Element element)
        {
            try
            {
                double? d = GetLengthByNameNullable(element);
                if (d == null)
                    return 0;
                return d.Value;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLengthByName(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return 0;

        }

        public static double? GetLengthByNameNullable(Element element)
        {
            try
            {

                var tmpLenName = PelreLia.Revit.BID.ExtentionsLC.Properties.Resources.mlLength;
                // The resource string holds parameter names separated by semicolons, and they are
                // tried in order. The first name found on the element with Double storage wins,
                // and its value is returned in Revit's internal units.
                string[] len_names = tmpLenName.Split(';');
                Parameter par = null;

                foreach (string len_name in len_names)
                {
                    par = element.get_Parameter(len_name);
                    if (par != null)
                    {
                        if (par.StorageType == StorageType.Double)
                        {
                            return par.AsDouble();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetLengthByNameNullable(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds one ListViewItem per image resource, keyed by resource name, and replaces the
        /// caller's ImageList with one that holds those images. Returns null on error.
        /// </summary>
        public static List<ListViewItem> GetImages(ResourceManager resourceManager, ref ImageList ImageListImagesLarge, bool showText, List<string> pictureSort)
        {
            ImageList TMPImageList = null;
            List<ListViewItem> table = null;

            try
            {
                // Items and images are appended together, so table[i] and TMPImageList.Images[i]
                // describe the same resource. The sorting step depends on this index pairing.
                TMPImageList = new ImageList();
                TMPImageList.ImageSize = ImageListImagesLarge.ImageSize;
                TMPImageList.Images.Clear();

                // createIfNotExists and tryParents are both true, so the lookup falls back to
                // parent cultures when the current culture has no resources.
                var resourceset = resourceManager.GetResourceSet(CultureInfo.CurrentCulture, true, true);

                table = new List<ListViewItem>();

                foreach (DictionaryEntry entry in resourceset)
                {
                    var o = entry.Value as System.Drawing.Image;
                    if (o != null)
                    {
                        ListViewItem lvi = new ListViewItem();
                        if (showText)
                            lvi.Text = entry.Key.ToString();
                        else
                            lvi.Text = "";

                        lvi.ImageKey = entry.Key.ToString();
                        table.Add(lvi);

                        TMPImageList.Images.Add(entry.Key.ToString(), o);
                    }
                }

                // With a sort list, only the images named in it are kept, in the list's order. For
                // ["b", "a"] the result holds b and then a. Names without a matching resource are
                // skipped, and resources not named in the list are dropped.
                if(pictureSort != null)
                {
                    List<ListViewItem> listViewTMP = new List<ListViewItem>();
                    ImageListImagesLarge = new ImageList();
                    ImageListImagesLarge.ImageSize = TMPImageList.ImageSize;

                    foreach(var sort in pictureSort)
                    {
                        for (int i = 0; i < TMPImageList.Images.Count; i++)
                        {
                            string sortName = TMPImageList.Images.Keys[i];
                            if (sort == sortName)
                            {
                                var image = TMPImageList.Images[i];

                                ImageListImagesLarge.Images.Add(sort, image);
                                listViewTMP.Add(table[i]);
                                break;
                            }
                        }
                    }
                    return listViewTMP;
                }
                else
                {
                    // Without a sort list, every image is kept in the order the resource set
                    // enumerates them.
                    ImageListImagesLarge = TMPImageList;
                    return table;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetImages(ResourceManager resourceManager, ref ImageList ImageListImagesLarge,  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Searches the list in order and returns the first manager whose BaseName matches exactly.
        /// No match, or a null list, gives null.
        /// </summary>
        internal static ResourceManager GetResourceManager(List<ResourceManager> listResourceManager, string baseName)
        {
            try
            {
                foreach (ResourceManager resManag in listResourceManager)
                {
                    if (resManag.BaseName == baseName)
                        return resManag;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
                return null;
            }
            return null;
        }
    }
}
