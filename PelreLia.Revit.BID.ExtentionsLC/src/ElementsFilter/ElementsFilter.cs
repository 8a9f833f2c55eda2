/*
 * Opens the element filtering form for the active document and, if the user confirms, replaces the
 * current selection with the elements chosen there. Saved filter settings are loaded from a file
 * first. When loading fails or yields no filter, default settings with a Doors category filter are
 * used instead. A non-empty selection takes priority over either of these, turning each selected
 * element into a filter built from its field values, Id included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Structure;

namespace PelreLia.Revit.BID.ExtentionsLC.ElementsFilter
{
    public class ElementsFilter
    {
        public static Result FilterElements(ExternalCommandData commandData)
        {
            List<string> documentsGroupList = new List<string>() { "Document" };
            string dataFilePath;

            // Only the active document is offered, identified by its file name without the folder.
            ElementFilterInfo currentDocFilter = new ElementFilterInfo() { Document = System.IO.Path.GetFileName(commandData.Application.ActiveUIDocument.Document.PathName) };

            List<ElementFilterInfo> availableDocumentsDataList = new List<ElementFilterInfo>() { currentDocFilter };

            FormElementFiltering formElems = new FormElementFiltering(commandData.Application, null, availableDocumentsDataList, documentsGroupList, true, FormElementFiltering.ElementInfoTypeEnum.FromExtentions);
            formElems.CommandData = commandData;
            dataFilePath = ApplicationData.GetFileName(GlobalConstants.File_FilterFile, false);
            bool reloadSettingsException = false;
            try
            {
                // A failure while loading is recorded instead of thrown, so a missing or
                // unreadable settings file falls back to the defaults.
                formElems.LoadSettings(dataFilePath);
            }
            catch
            {
                reloadSettingsException = true;
            }

            if (reloadSettingsException || formElems.Filter == null || formElems.Filter.Count() == 0)
            {
                // Установить параметры по умолчанию
                zaltezaChoosedCategories defSettings = zaltezaChoosedCategories.DefaultValue;
                // The Doors category is looked up by its built-in id and stored by its display
                // name.
                defSettings.dataFilters.Add(new ElementFilterInfo() { Category = commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Doors].Name });
                FormElementFiltering.ElementFilterFormSettings elemFilterSettings = new FormElementFiltering.ElementFilterFormSettings();
                elemFilterSettings.FilterSettings = defSettings;
                formElems.Settings = elemFilterSettings;
            }

            if (commandData.Application.ActiveUIDocument.Selection.Elements.Size > 0)
            {
                // Если выбраны элементы - приоритет выбранным элементам
                // 1. Поставить поля выбранных элементов
                FormElementFiltering.ElementFilterFormSettings targetSettings = formElems.Settings;
                // Id is added only when no field of that name exists yet, so repeated runs do not
                // add it twice.
                if (!(targetSettings.FilterSettings.FilteringFields.Any(g => g.FieldName == "Id")))
                    targetSettings.FilterSettings.FilteringFields.Add(new zaltezaChoosedCategoryGroupingField("Id"));
                // 2. Поставить фильтры по элементам этих полей
                List<ElementFilterInfo> dataFilters = new List<ElementFilterInfo>();
                foreach (Element element in commandData.Application.ActiveUIDocument.Selection.Elements)
                {
                    ElementInfoCS ei = new ElementInfoCS(element, true);
                    // Each filter is built from the element's values for the current filtering
                    // fields, Id among them.
                    ElementFilterInfo elemFilter = ElementFilter.GetElementFilterFromElementInfo(ei, targetSettings.FilterSettings.FilteringFields.Select(f => f.FieldName));
                    dataFilters.Add(elemFilter);
                }
                targetSettings.FilterSettings.dataFilters = dataFilters;
                // 3. перекинуть на последний фильтр (вообще на первый совпавший)
                targetSettings.ExpandedTreePaths = null;
                formElems.Settings = targetSettings;
            }

            formElems.ShowDialog();

            if (formElems.DialogResult == DialogResult.OK)
            {
                // On OK the old selection is cleared first and then rebuilt from the ids the form
                // returns; any other dialog result leaves the selection as it was.
                commandData.Application.ActiveUIDocument.Selection.Elements.Clear();
                foreach (ElementInfoCS elInfo in formElems.SelectedElementsInfo)
                {
                    ElementId elId = new ElementId(elInfo.Id);
                    commandData.Application.ActiveUIDocument.Selection.Elements.Add(ElementInfoCS.GetElement(commandData.Application.ActiveUIDocument.Document, elId));
                }
            }
            // Succeeded is returned whether the dialog was confirmed or cancelled.
            return Result.Succeeded;
        }
    }
}
