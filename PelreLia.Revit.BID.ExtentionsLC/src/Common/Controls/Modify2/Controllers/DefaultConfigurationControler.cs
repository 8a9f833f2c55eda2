/*
 * Loads default parameter and grouping configurations for one Revit category from the library
 * folder `LibraryLocation/_folder`. The stored category id is turned into a `BuiltInCategory`
 * name, which builds the file names `<name>.xml` and `grouping_<name>.xml`. Those files are copied
 * over local application-data files named by the element info controller, then read back. Because
 * every file name comes from `CategoryId`, `SetCategoryData` should run before the other methods.
 * `AddDefaultConfigurations` instead scans the folder for grouping files of the category and lists
 * them as table rows.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations;
using System.Windows.Forms;
using System.Data;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using System.Linq;
using System.Collections.Generic;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.Modify2.Controllers
{
    public class DefaultConfigurationControler
    {
        private string _folder;
        /// <summary>
        /// Integer value of the category, read back as a `BuiltInCategory` enum member when file
        /// names are built.
        /// </summary>
        private int CategoryId;
        private ElementInfoControlerModify2 _elementInfoControler;

        public DefaultConfigurationControler(ElementInfoControlerModify2 elementInfoControler, string folder)
        {
            this._elementInfoControler = elementInfoControler;
            this._folder = folder;
        }

        public void SetCategoryData(int categoryId)
        {
            this.CategoryId = categoryId;
        }

        /// <summary>
        /// Sets the category only when exactly one category is given; for zero or several, the
        /// previous value stays in place.
        /// </summary>
        public void SetCategoryData(HashSet<ElementId> categories)
        {

            try
            {
                if (categories.Count == 1)
                {
                    this.CategoryId = categories.FirstOrDefault().IntegerValue;
                }
            }
            catch (Exception e) { DebugUtilities.WriteLine(" SetCategoryData(HashSet<ElementId> categories)  ", e); }
        }


        /// <summary>
        /// Appends one `Field` per stored parameter to `elementFilter`, each in the single group
        /// named after `groupingSelectedParameters`. If the category name is empty, the method
        /// returns and nothing changes.
        /// </summary>
        public void SetDefaultSelectedParameters(PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.Group groupingSelectedParameters, ref PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter elementFilter)
        {
            // get file path where elementFilter is:
            string filterFolder = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
            var categoryIdString = GetCategoryIdString();
            if (string.IsNullOrEmpty(categoryIdString)) return;
            // For example, `OST_Walls` gives `<library>/<folder>/OST_Walls.xml`.
            string fileToCopy = Path.Combine(filterFolder, categoryIdString + ".xml");

            // copy file selected to %applicationData% local, clear previous information
            string filePath = ApplicationData.GetFilePath(_elementInfoControler.selectedParametersFileName);
            InputOutputUtilities.CopyFile(fileToCopy, filePath);

            // wait to copy...
            System.Threading.Thread.Sleep(400);
            // If this returns null, no fields are added.
            List<ParameterInfo> parameters = (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), _elementInfoControler.selectedParametersFileName);

            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    Field field = new Field();
                    field.Name = param.Name;
                    field.mlCode = param.mlCode;
                    field.GroupCollection = new List<string>();
                    field.GroupCollection.Add(groupingSelectedParameters.Name);

                    elementFilter.Fields.Add(field);
                }
            }

        }

        private string GetCategoryIdString()
        {
            try
            {
                // Casting an int to an enum never throws. `ToString` gives the member name, or
                // just the digits when the value is not a defined member.
                return ((Autodesk.Revit.DB.BuiltInCategory)CategoryId).ToString();
            }
            catch (Exception e) { DebugUtilities.WriteLine(" GetCategoryIdString()  ", e); }

            return null;
        }

        public void SetDefaultFilterSelected(PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DataSerializations.ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            // get file path where elementFilter is:
            string filterFolder = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
            var categoryIdString = GetCategoryIdString();
            if (string.IsNullOrEmpty(categoryIdString)) return;
            // For example, `grouping_OST_Walls.xml`, copied over the local grouping file named by
            // `groupingFileName`.
            var filename = "grouping_" + categoryIdString + ".xml";
            string fileToCopy = Path.Combine(filterFolder, filename);

            // copy file selected to %applicationData% local, clear previous information
            string filePath = ApplicationData.GetFilePath(_elementInfoControler.groupingFileName);
            InputOutputUtilities.CopyFile(fileToCopy, filePath);

            // wait to copy...
            System.Threading.Thread.Sleep(400);

            // `filterSelected` is replaced with whatever `filter.DeserializeSelected` returns; the
            // ref value passed in is not read.
            filterSelected = filter.DeserializeSelected();
        }

        public void AddDefaultConfigurations(ref DataTable dt)
        {
            // add default information 
            try
            {
                // Keeps the part after the first underscore, so `OST_Walls` becomes `Walls`. A
                // null name or one without an underscore throws here; the catch below logs it and
                // no rows are added.
                string categoryName = GetCategoryIdString().Split('_')[1];

                string filterFolder = Path.Combine(_elementInfoControler.LibraryLocation, _folder);
                var files = Directory.GetFiles(filterFolder);

                // Takes the last segment of the file name as the category. `grouping_OST_Walls`
                // splits into three parts and gives `Walls`; `grouping_Walls` gives `Walls` too.
                // Only names starting with `grouping` and matching the current category pass.
                var orderedFiles = from item in files
                                   let fn = Path.GetFileNameWithoutExtension(item)
                                   let sa = fn.Split('_')
                                   let grouping = sa.Length > 0 ? sa[0] : ""
                                   let cat = sa.Length == 2 ? sa[1] :
                                             sa.Length > 2 ? sa[2] : ""
                                   where grouping == "grouping" && cat == categoryName
                                   select new
                                   {
                                       fn,
                                       cat,
                                       FullName = item
                                   };

                foreach (var item in orderedFiles)
                {
                    // Grouping files that fail to load, or that have no configuration name, are
                    // skipped.
                    ElementFilterSelected selectedFilter = ElementFilterSelected.DeserializeXml(item.FullName);
                    if (selectedFilter != null && !string.IsNullOrEmpty(selectedFilter.ConfigurationName))
                    {
                        // find filter.
                        var identifyFilters =
                                                   from filePath in files
                                                   let fn = Path.GetFileNameWithoutExtension(filePath)
                                                   where fn == item.fn.Substring(9)
                                                   select new
                                                   {
                                                       fn,
                                                       FullName = filePath
                                                   };

                        // `Substring(9)` removes `grouping_`, so `grouping_OST_Walls` looks for a
                        // file named `OST_Walls` with any extension. A row is added only when
                        // exactly one such file exists.
                        if (identifyFilters.Count() == 1)
                        {
                            string fn = "";
                            foreach (var ff in identifyFilters)
                            {
                                fn = ff.FullName.ToString();
                            }
                            // The row holds the matching file's full path, the configuration name,
                            // null and true, in that order, so the table needs four compatible
                            // columns.
                            dt.Rows.Add(fn, selectedFilter.ConfigurationName, null, true);
                        }


                    }
                }

            }
            catch (Exception e) { DebugUtilities.WriteLine(" AddDefaultConfigurations(ref DataTable dt)  ", e); }

        }


    }
}
