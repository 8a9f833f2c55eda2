/*
 * Revit view helpers. One helper turns on the Views and Sheets categories and their subcategories
 * in the active view. Another runs Duplicate with Detailing a chosen number of times by sending
 * the user's keyboard shortcut for it. The rest find an assembly instance and the views tied to
 * it, set a view's scale, and collect the non-View elements of the Views category that are visible
 * in a view. Nearly all failures are caught and either logged or silently ignored, so callers get
 * nulls, empty lists or no change rather than exceptions.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using PelreLia.Revit.BID.ExtentionsLC.Elements;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;

namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
  public class ViewUtilities
  {
    /// <summary>
    /// Turns on the Views and Sheets categories in the active view, then every hidden subcategory
    /// of each. Each set call has its own empty catch, so a category that refuses the change is
    /// skipped and the rest are still tried. Changing visibility modifies the document, which the
    /// Revit API allows only inside an open transaction.
    /// </summary>
    public static void SetFullVisibilityForCategory(ExternalCommandData commandData)
    {
      try
      {
        if (commandData.Application.ActiveUIDocument.ActiveView.getVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Views]) == false)
        {
          try
          {
            commandData.Application.ActiveUIDocument.ActiveView.setVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Views], true);
          }
          catch { }
        }

        if (commandData.Application.ActiveUIDocument.ActiveView.getVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Sheets]) == false)
        {
          try
          {
            commandData.Application.ActiveUIDocument.ActiveView.setVisibility(commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Sheets], true);
          }
          catch { }
        }


        Category viewCategory = commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Views];

        // Subcategories are handled even when the parent category was already visible, since a
        // visible parent can still have hidden subcategories.
        if (viewCategory != null && viewCategory.SubCategories != null && viewCategory.SubCategories.Size > 0)
        {
          foreach (Category viewSubCategory in viewCategory.SubCategories)
          {
            if (viewSubCategory != null)
            {
              if (viewSubCategory.get_Visible(commandData.Application.ActiveUIDocument.ActiveView) == false)
              {
                try
                {
                  viewSubCategory.set_Visible(commandData.Application.ActiveUIDocument.ActiveView, true);
                }
                catch { }
              }
            }
          }
        }
        Category sheetCategory = commandData.Application.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_Sheets];

        if (sheetCategory != null && sheetCategory.SubCategories != null && sheetCategory.SubCategories.Size > 0)
        {
          foreach (Category sheetSubCategory in sheetCategory.SubCategories)
          {
            if (sheetSubCategory != null)
            {
              if (sheetSubCategory.get_Visible(commandData.Application.ActiveUIDocument.ActiveView) == false)
              {
                try
                {
                  sheetSubCategory.set_Visible(commandData.Application.ActiveUIDocument.ActiveView, true);
                }
                catch { }
              }
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Duplicate with Detailing is reached through the keyboard shortcut assigned to the command id
    /// ID_DUPLICATE_WITH_DETAILING, not through an API call. So the command stops with a message
    /// when the active view is a sheet, when the shortcut settings cannot be loaded, or when no
    /// shortcut is assigned.
    /// </summary>
    public static void ViewDuplicateWithDetailing(UIApplication uIApplication)
    {

      try
      {
        Application app = uIApplication.Application;
        Document document = uIApplication.ActiveUIDocument.Document;


        if (document.ActiveView.ViewType == ViewType.DrawingSheet)
        {
          Utilities.ShowText(Localization.GetString("message054"));
          return;
        }

        Common.Serializations.KeyboardShortcuts.RevitShortcuts revitShortcuts = Common.Serializations.KeyboardShortcuts.RevitShortcuts.Init(app);

        if (revitShortcuts == null)
        {
          string caption = Localization.GetString("message053");
          MessageBoxUtilities.ShowMessage1(caption, MessageBoxIcon.Asterisk);
          return;
        }


        List<string> duplicateWithDetailing = revitShortcuts.GetShortcuts("ID_DUPLICATE_WITH_DETAILING");

        if (duplicateWithDetailing.Count == 0)
        {
          string caption = Localization.GetString("message053");
          MessageBoxUtilities.ShowMessage1(caption, MessageBoxIcon.Asterisk);
          return;
        }


        FormGetValue form =
        new FormGetValue(Localization.GetString("globalCaptionDuplicateWithDetailing"), typeof(int), Localization.GetString("globalCaptionNumberOfViews"));
        form.ShowDialog();

        if (form.DialogResult == DialogResult.OK)
        {
          // Non-numeric input makes Convert.ToInt32 throw, and the exception is logged with no
          // keys sent. Zero or a negative count sends nothing.
          int valueInt = Convert.ToInt32(form.tbValue.Text);


          // Only the first assigned shortcut is used. Example: entering 3 sends that key sequence
          // three times.
          for (int i = 0; i < valueInt; i++)
          {
            SendKeys2Revit.Keys(duplicateWithDetailing[0]);
          }


        }





      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" ViewDuplicateWithDetailing(Autodesk.Revit.ApplicationServices.Application app) ", exc);
      }
    }


    /// <summary>
    /// Returns null for a null view and also when the associated element is missing or is not an
    /// AssemblyInstance, because the as-cast yields null.
    /// </summary>
    public static AssemblyInstance GetAssemblyInstance(View view)
    {
      try
      {
        if (view == null)
        {
          return null;
        }

        Element element = PelreLia.Revit.BID.ExtentionsLC.Common.ElementInfoCS.GetElement(view.Document, view.AssociatedAssemblyInstanceId);

        if (element != null)
        {
          return element as AssemblyInstance;
        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetAssemblyInstance(View view)  ", exc);
      }
      return null;
    }


    /// <summary>
    /// The default scale is 100. Any failure is swallowed without logging, so the caller cannot
    /// tell whether the scale changed.
    /// </summary>
    public static void SetViewScale(View view, int scale = 100)
    {
      try
      {
        if (view != null)
        {
          view.Scale = scale;
        }
      }
      catch (Exception exc)
      {

      }
    }

    /// <summary>
    /// Scans every non-type View in the document and keeps those whose associated assembly id
    /// equals the assembly's id. A null assembly or a failure gives an empty list, never null.
    /// </summary>
    public static List<View> GetAllAssemblyViews(AssemblyInstance assembly)
    {
      List<View> views = new List<View>();
      try
      {
        if (assembly != null)
        {
          FilteredElementCollector collector = new FilteredElementCollector(assembly.Document);
          collector.OfClass(typeof(View)).WhereElementIsNotElementType();

          foreach (Element element in collector)
          {
            View view = element as View;
            if (view != null)
            {
              try
              {
                // A view that throws when read is skipped so the scan continues.
                if (view.AssociatedAssemblyInstanceId == assembly.Id)
                {
                  views.Add(view);
                }
              }
              catch { }
            }
          }

        }
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", exc);
      }
      return views;
    }


    /// <summary>
    /// Collects the Views-category instances that are not View objects, can be hidden in the given
    /// view, are not the view itself and are not currently hidden there. Per-element errors only
    /// skip that element; an error outside the loop is logged and null is returned instead of a
    /// list.
    /// </summary>
    public static List<Element> GetViewsBelongingToView(View view)
    {
      try
      {
        int viewId = view.Id.IntegerValue;
        FilteredElementCollector collector = new FilteredElementCollector(view.Document);


        collector.OfCategory(BuiltInCategory.OST_Views).WhereElementIsNotElementType();


        List<Element> elements = new List<Element>();

        foreach (Element element in collector)
        {

          if (element != null)
          {
            if (!(element is View))
            {
              try
              {
                if (element.CanBeHidden(view) && element.Id != view.Id && !element.IsHidden(view))
                {
                  elements.Add(element);
                }
              }
              catch { }
            }
          }
        }

        return elements;
      }
      catch (Exception exc)
      {
        DebugUtilities.WriteLine(" GetElementsOfViewViewSpecific(View view)  ", exc);
      }
      return null;
    }


  }
}
