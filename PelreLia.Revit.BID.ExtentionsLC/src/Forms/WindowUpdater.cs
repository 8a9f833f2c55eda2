/*
 * Keeps the type linked to window and door family types and instances in step with their width and
 * height, as a Revit dynamic model updater. Revit calls Execute after a geometry change on a
 * window or door. Execute passes the modified ids to elementsModifiedEvent and then regenerates
 * the document. For each element, elementsModifiedEvent reads the linked type id from an assembly
 * parameter and compares sizes with the linked type. When they differ, it either hands the element
 * to a replace routine, points it at an existing type of the same size in the linked family, or
 * duplicates a new type named after the dimensions. Sizes come from GetDimensions-style lookups,
 * which fall back to the symbol when an instance reports zero for both width and height. Type
 * names join the display strings, with their decimals cut, to the separator pieces that
 * findUnitNameAddin returns.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Microsoft.VisualBasic;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
    /// <summary>
    /// Implements Revit's IUpdater contract. Revit identifies the updater through GetUpdaterId and
    /// runs Execute inside the transaction that made the triggering change, so all edits here join
    /// that transaction.
    /// </summary>
    public class WindowUpdater : IUpdater
    {
        public static bool m_updateActive = false;
        private AddInId addinID = null;
        /// <summary>
        /// Built once in the constructor from the add-in id and a fixed Guid, and returned by
        /// GetUpdaterId; every instance made for the same add-in therefore reports an equal id.
        /// </summary>
        private UpdaterId updaterID = null;
        private Autodesk.Revit.UI.UIDocument _uidoc;
        /// <summary>
        /// The constant Guid lets RegisterUpdater and UnregisterUpdater each build a throwaway
        /// instance and still find the registration made earlier.
        /// </summary>
        public WindowUpdater(AddInId id)
        {
            addinID = id;
            updaterID = new UpdaterId(addinID, new Guid("be342840-5c98-46e6-ab21-03a1f40e340e"));
        }
        /// <summary>
        /// Compares the first prefix.Length characters of name with prefix using ordinal string
        /// equality. A name shorter than the prefix returns false instead of reaching Substring.
        /// For example, name "VEN_100" with prefix "VEN_" gives true, while name "VE" gives false.
        /// An empty prefix always gives true because the empty leading substring equals it.
        /// </summary>
        public bool isPrefixInStartOfFamilyName(string name, string prefix)
        {
            if (name.Length >= prefix.Length)
            {
                name.Substring(0, prefix.Length);
                if (name.Substring(0, prefix.Length) == prefix)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only the modified set drives any work here; the added ids are only counted. When nothing
        /// was modified, elementsModifiedEvent is skipped but Regenerate still runs. The timing
        /// text joins the Seconds and Milliseconds components of each TimeSpan, so a 1.25 s span
        /// reads "1s. 250ms.".
        /// </summary>
        public void Execute(UpdaterData data)
        {
            DateTime start = DateTime.Now; 
            String calculations = "";
            ICollection<ElementId> added = data.GetAddedElementIds();
            ICollection<ElementId> changed = data.GetModifiedElementIds();
            int count = added.Count;
            if (changed.Count != 0)
            {
                calculations = this.elementsModifiedEvent(data); 
            }
            DateTime end = DateTime.Now;
            TimeSpan span = end - start;
            String result = calculations + "Total in modifiedevent: " + span.Seconds.ToString() + "s. " + span.Milliseconds.ToString() + "ms.\n";
            start = DateTime.Now;
            Document doc = data.GetDocument();
            // Regenerating applies the type and parameter changes made during this pass to the
            // model before Revit continues the transaction.
            doc.Regenerate();
            end = DateTime.Now;
            span = end - start;
            result = result + "Regenerate: " + span.Seconds.ToString() + "s. " + span.Milliseconds.ToString() + "ms.\n";
        }
        /// <summary>
        /// Walks every modified id and handles family instances and family symbols in two parallel
        /// branches that differ in how the linked type id is found. The whole loop sits in one try
        /// block. An exception on any element therefore stops processing of the remaining ids, is
        /// written through DebugUtilities, and returns whatever timing text was gathered up to that
        /// point.
        /// </summary>
        private String elementsModifiedEvent(UpdaterData data)
        {
            String calculations = "";
            try
            {
                CategoryBrowserController categoryBrowserController = new CategoryBrowserController();
                Document doc = data.GetDocument();

                ICollection<ElementId> changed = data.GetModifiedElementIds();

                foreach (ElementId id in changed)
                {
                    // Asks Revit which registered change types matched this id: geometry, element
                    // addition, or any change.
                    Boolean triggeredTransform = data.IsChangeTriggered(id, Element.GetChangeTypeGeometry());
                    Boolean triggeredSubId = data.IsChangeTriggered(id, Element.GetChangeTypeElementAddition());
                    Boolean triggeredAny = data.IsChangeTriggered(id, Element.GetChangeTypeAny());

                    // Elements that are neither FamilyInstance nor FamilySymbol fall through both
                    // branches and are left untouched.
                    Element element = ElementInfoCS.GetElement(doc, id);
                    if (element is FamilyInstance)
                    {
                        FamilyInstance windowFi = (FamilyInstance)element;
                        FamilySymbol windowFs = windowFi.Symbol;


                        ElementId assemblyId = null;
                        // A null id means the element has no linked type, and the element is
                        // skipped entirely.
                        assemblyId = CategoryBrowserController.GetAssemblyId(element);

                        if(assemblyId!=null)
                        {
                            Element assemblyElement = ElementInfoCS.GetElement(doc, assemblyId);
                            // The cast throws InvalidCastException if the linked id names an
                            // element that is not a FamilySymbol; the outer catch then ends the
                            // loop.
                            FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;

                            DateTime dtStarttestingLocal = DateTime.Now;
                            DateTime dtEndtestingLocal = DateTime.Now;
                            TimeSpan spantestingLocal = dtEndtestingLocal - dtStarttestingLocal;
                            calculations = calculations + "IsWindowEqualTwoTimes: " + spantestingLocal.Seconds.ToString() + "s. " + spantestingLocal.Milliseconds.ToString() + "ms.\n";
                            // Nothing is changed when the helper reports the element and its
                            // linked type as equal in size.
                            if (!CategoryBrowserController.IsWindowAndAssemblyEqual(id, assemblyId, doc))
                            {
                                // When the linked type's width and height are reported read-only,
                                // no type is searched for or created. Instead, the linked id and
                                // the element's integer id go straight to
                                // replaceWindowByAssemblyDimensionOneNoTransaction.
                                if (CategoryBrowserController.IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                                {
                                    CategoryBrowserController.replaceWindowByAssemblyDimensionOneNoTransaction(assemblyId, id.IntegerValue, doc);
                                }
                                else
                                {
                                    double windowWidth = 0;
                                    double windowHeight = 0;
                                    dtStarttestingLocal = DateTime.Now;
                                    // The changed element's width and height are looked up among
                                    // the types of the linked family. A null result means no type
                                    // in that family has those sizes.
                                    CategoryBrowserController.GetDimensions(element, ref windowWidth, ref windowHeight, doc);
                                    FamilySymbol newAssemblyType = CategoryBrowserController.FindFamilySymbolInFamily(assemblyFS.Family, windowWidth, windowHeight, doc);
                                    dtEndtestingLocal = DateTime.Now;
                                    spantestingLocal = dtEndtestingLocal - dtStarttestingLocal;
                                    calculations = calculations + "GetDimensionsAndFindInFamily: " + spantestingLocal.Seconds.ToString() + "s. " + spantestingLocal.Milliseconds.ToString() + "ms.\n";
                                    if (newAssemblyType == null)
                                    {
                                        // modifica largo o ancho fuera de lo definido y crea nuevo
                                        dtStarttestingLocal = DateTime.Now;
                                        CategoryBrowserController.CreateNewAssembly(element, assemblyElement, doc);
                                        dtEndtestingLocal = DateTime.Now;
                                        spantestingLocal = dtEndtestingLocal - dtStarttestingLocal;
                                        calculations = calculations + "CreateNewAssembly: " + spantestingLocal.Seconds.ToString() + "s. " + spantestingLocal.Milliseconds.ToString() + "ms.\n";
                                    }
                                    else
                                    {
                                        // A type of the right size already exists, so the element
                                        // is pointed at it instead of a duplicate being made.
                                        CategoryBrowserController.CreateFromExistingAssembly(windowFi, newAssemblyType, doc);
                                    }
                                }
                            }
                        }
                    }
                    else if(element is FamilySymbol)
                    {
                        FamilySymbol windowFs1 = (FamilySymbol)element;
                        ElementId assemblyId = null;
                        // This value is kept only for categories other than windows and doors; for
                        // those two categories, it is overwritten below by the symbol's own
                        // assembly parameter.
                        assemblyId = CategoryBrowserController.GetAssemblyId(element);
                        if (windowFs1.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            // The cast to ElementId throws if the parameter holds another value
                            // type, and the outer catch then ends the loop.
                            assemblyId = (ElementId)ElementInfoCS.GetParameterValue(windowFs1, WindowsAssemblyName.AssemblyParameterName);
                        }
                        else if (windowFs1.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            assemblyId = (ElementId)ElementInfoCS.GetParameterValue(windowFs1, DoorAssemblyName.AssemblyParameterName);
                        }

                        if (assemblyId != null)
                        {
                            Element assemblyElement = ElementInfoCS.GetElement(doc, assemblyId);
                            FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;


                            if (!CategoryBrowserController.IsWindowAndAssemblyEqual(id, assemblyId, doc))
                            {
                                if (CategoryBrowserController.IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
                                {
                                    CategoryBrowserController.replaceWindowByAssemblyDimensionOneNoTransaction(assemblyId, id.IntegerValue, doc);
                                }
                                else
                                {
                                    double windowWidth = 0;
                                    double windowHeight = 0;
                                    CategoryBrowserController.GetDimensions(element, ref windowWidth, ref windowHeight, doc);
                                    String nameLength = "";
                                    String nameHeigth = "";
                                    CategoryBrowserController.GetNameDimensions(element, ref nameLength, ref nameHeigth);

                                    // The same size search as the instance branch, run on the
                                    // symbol's own width and height.
                                    FamilySymbol newAssemblyType = CategoryBrowserController.FindFamilySymbolInFamily(assemblyFS.Family, windowWidth, windowHeight, doc);
                                    if (newAssemblyType == null)
                                    {
                                        // modifica largo o ancho fuera de lo definido y crea nuevo
                                        CategoryBrowserController.CreateNewAssembly(element, assemblyElement, doc);
                                    }
                                    else
                                    {
                                        // Passes the symbol itself, so the linked-type parameter
                                        // is rewritten on the type rather than on an instance.
                                        CategoryBrowserController.CreateFromExistingAssembly(windowFs1, newAssemblyType, doc);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; the updater returns normally, so Revit keeps the
                // transaction with the changes made before the failure.
                DebugUtilities.WriteLine(e);
            }
            return calculations;
        }
        /// <summary>
        /// Writes the new type's id into the assembly parameter that matches the symbol's category.
        /// A symbol outside windows and doors commits an empty sub-transaction. A SubTransaction
        /// can only start inside an open transaction, which the updater's Execute context supplies.
        /// </summary>
        private void CreateFromExistingAssembly(FamilySymbol windowElement, FamilySymbol newAssemblyType, Document doc)
        {
            
            SubTransaction addGroupInstanceTrans = new SubTransaction(doc);
            addGroupInstanceTrans.Start();
            if (windowElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                ElementInfoCS.SetParameterValue(windowElement, WindowsAssemblyName.AssemblyParameterName, newAssemblyType.Id);
            }
            else if (windowElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                ElementInfoCS.SetParameterValue(windowElement, DoorAssemblyName.AssemblyParameterName, newAssemblyType.Id);
            }
            addGroupInstanceTrans.Commit();
        }
        /// <summary>
        /// Handles newly added instances only. For each instance, it reads the linked id from the
        /// instance's type. If the sizes differ, it finds or duplicates a matching type in the
        /// linked family, sets that type's sizes, and stores its id on the symbol. If the sizes
        /// already match, it writes the same linked id back. No element-addition trigger is
        /// registered in RegisterUpdater.
        /// </summary>
        public void elementsAddedEvent(UpdaterData data)
        {
            try
            {
                Document doc = data.GetDocument();

                ICollection<ElementId> added = data.GetAddedElementIds();

                foreach (ElementId id in added)
                {
                    Element element = ElementInfoCS.GetElement(doc, id);
                    if (element is FamilyInstance)
                    {
                        FamilyInstance windowFi = (FamilyInstance)element;
                        FamilySymbol windowFs = windowFi.Symbol;


                        ElementId assemblyId = null;
                        // Instances of other categories keep a null id and are skipped.
                        if (windowFs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                        {
                            assemblyId = (ElementId)ElementInfoCS.GetParameterValue(windowFs, WindowsAssemblyName.AssemblyParameterName);
                        }
                        else if (windowFs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                        {
                            assemblyId = (ElementId)ElementInfoCS.GetParameterValue(windowFs, DoorAssemblyName.AssemblyParameterName);
                        }

                        if (assemblyId != null)
                        {
                            Element assemblyElement = ElementInfoCS.GetElement(doc, assemblyId);
                            FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;

                            if (!IsWindowAndAssemblyEqual(id, assemblyId, doc))
                            {
                                // The instance's own sizes are read first and the type's sizes
                                // second, so the type can stand in when the instance reports
                                // zeros.
                                double windowWidth = (double)ElementInfoCS.GetParameterValue(element, BuiltInParameter.FAMILY_WIDTH_PARAM);
                                double windowHeight = (double)ElementInfoCS.GetParameterValue(element, BuiltInParameter.FAMILY_HEIGHT_PARAM);
                                double assemblyWindowWidth = (double)ElementInfoCS.GetParameterValue(windowFs, BuiltInParameter.FAMILY_WIDTH_PARAM);
                                double assemblyWindowHeight = (double)ElementInfoCS.GetParameterValue(windowFs, BuiltInParameter.FAMILY_HEIGHT_PARAM);

                                Family currentFamily = assemblyFS.Family;

                                double newWidth = 0;
                                double newHeight = 0;
                                // Both instance values must be zero for the fallback to apply. For
                                // example, an instance with 0 and 0 whose type has 3.0 and 4.0
                                // yields newWidth 3.0 and newHeight 4.0.
                                if (windowWidth == 0 && windowHeight == 0)
                                {
                                    newWidth = assemblyWindowWidth;
                                    newHeight = assemblyWindowHeight;
                                }
                                else
                                {
                                    newWidth = windowWidth;
                                    newHeight = windowHeight;
                                }

                                // AsValueString gives the project-formatted display text, which is
                                // used only to build a readable type name.
                                String nameWidth = element.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
                                String nameHeight = element.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();

                                String nameAssemblyWidth = windowFs.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
                                String nameAssemblyHeight = windowFs.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();

                                String newNameWidth = "";
                                String newNameHeight = "";
                                // Only the width text is tested, covering both dot and comma
                                // decimal separators; when it matches, both name strings come from
                                // the type.
                                if (nameWidth == "0.0" || nameWidth == "0,0")
                                {
                                    newNameWidth = nameAssemblyWidth;
                                    newNameHeight = nameAssemblyHeight;
                                }
                                else
                                {
                                    newNameWidth = nameWidth;
                                    newNameHeight = nameHeight;
                                }

                                FamilySymbol newAssemblyType = null;

                                // Scans the linked family's types in order and takes the first
                                // whose width and height both lie within 0.0001 of the target.
                                foreach (FamilySymbol currentType in currentFamily.Symbols)
                                {
                                    double currentTypeWidth = (double)ElementInfoCS.GetParameterValue(currentType, BuiltInParameter.FAMILY_WIDTH_PARAM);
                                    double currentTypeHeight = (double)ElementInfoCS.GetParameterValue(currentType, BuiltInParameter.FAMILY_HEIGHT_PARAM);

                                    if (Math.Abs(newWidth - currentTypeWidth) <= 0.0001 && Math.Abs(newHeight - currentTypeHeight) <= 0.0001)
                                    {
                                        newAssemblyType = currentType;
                                        break;
                                    }
                                }

                                if (newAssemblyType == null)
                                {
                                    // modifica largo o ancho fuera de lo definido y crea nuevo
                                 
                                    String unitbk = String.Empty;
                                    String unit = String.Empty;
                                    String unitSpace = String.Empty;
                                    // Splits the linked type's name into three pieces returned by
                                    // reference; an empty separator falls back to "x".
                                    CategoryBrowserController.findUnitNameAddin(assemblyFS.Name,
                                                                                ref unitbk, ref unit, ref unitSpace);
                                    if (unitSpace == "")
                                    {
                                        unitSpace = "x";
                                    }
                                    // Each length starts at the full string and is then cut at the
                                    // last '.', or at the last ',' when the width text has no '.'.
                                    // For example, "1200.0" and "1500.0" give lengths of 4 and 4,
                                    // which keeps "1200" and "1500". A string with neither
                                    // separator gets -1, so the Substring below throws and the
                                    // outer catch ends the loop.
                                    int len1 = newNameWidth.Length;
                                    int len2 = newNameHeight.Length;
                                    
                                    try
                                    {
                                        int k1 = newNameWidth.LastIndexOf('.');
                                        int k2 = newNameHeight.LastIndexOf('.');
                                        int k3 = newNameWidth.LastIndexOf(',');
                                        int k4 = newNameHeight.LastIndexOf(',');

                                        if (k1 == -1)
                                        {
                                            len1 = k3;
                                            len2 = k4;
                                        }

                                        else
                                        {
                                            len1 = k1;
                                            len2 = k2;
                                        }

                                    }
                                    catch
                                    {
                                    }
                                    String nameString = String.Empty;
                                    // A piece made only of spaces collapses to a single space; any
                                    // other piece loses all its spaces. For example, "  " becomes
                                    // " ", " mm" becomes "mm", and an empty piece stays empty.
                                    if (unitbk.Length > 0)
                                    {
                                        unitbk = unitbk.Replace(" ", "");
                                        if (unitbk == "")
                                        {
                                            unitbk = " ";
                                        }
                                    }
                                    // A single-space piece pads both sides of the separator, as in
                                    // "1200 x 1500" followed by the unit. Any other piece appears
                                    // once, before the separator, so an empty piece gives
                                    // "1200x1500" followed by the unit.
                                    if(unitbk == " ")
                                    {
                                        nameString = newNameWidth.Substring(0, len1) + unitbk + unitSpace + unitbk + newNameHeight.Substring(0, len2) + unit;
                                    }
                                    else
                                    {
                                        nameString = newNameWidth.Substring(0, len1) + unitbk + unitSpace + newNameHeight.Substring(0, len2) + unit;
                                    }
                                    
                                    // If the plain name is not accepted, a numeric suffix is
                                    // appended starting at 1. For example, if "1200 x 1500" and
                                    // "1200 x 1500 1" are both rejected, the new type is named
                                    // "1200 x 1500 2".
                                    if (FamilySymbolUtilities.IsFamilyTypeNameValid(nameString, currentFamily))
                                    {
                                        newAssemblyType = (FamilySymbol)assemblyFS.Duplicate(nameString);
                                    }
                                    else
                                    {
                                        int cont = 1;
                                        String newName = nameString;
                                        newName = newName + " " + cont;
                                        while (!FamilySymbolUtilities.IsFamilyTypeNameValid(newName, currentFamily))
                                        {
                                            newName = nameString;
                                            cont = cont + 1;
                                            newName = newName + " " + cont;
                                        }
                                        newAssemblyType = (FamilySymbol)assemblyFS.Duplicate(newName);
                                    }
                                }

                                // Sizes are written to the chosen type whether it was found or
                                // just duplicated. For a found type, the values already match
                                // within the tolerance.
                                ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.FAMILY_WIDTH_PARAM, newWidth);
                                ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.FAMILY_HEIGHT_PARAM, newHeight);
        
                                // Stores the chosen type's id in the symbol's category-specific
                                // assembly parameter inside a sub-transaction.
                                SubTransaction addGroupInstanceTrans = new SubTransaction(doc);
                                addGroupInstanceTrans.Start();
                                if (windowFs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                {
                                    ElementInfoCS.SetParameterValue(windowFs, WindowsAssemblyName.AssemblyParameterName, newAssemblyType.Id);
                                }
                                else if (windowFs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    ElementInfoCS.SetParameterValue(windowFs, DoorAssemblyName.AssemblyParameterName, newAssemblyType.Id);
                                }
                                    addGroupInstanceTrans.Commit();
                            }
                            else
                            {
                                // The sizes already match, so the same linked id is written back
                                // to the category-specific parameter.
                                SubTransaction addGroupInstanceTrans = new SubTransaction(doc);
                                addGroupInstanceTrans.Start();
                                if (windowFs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                                {
                                    ElementInfoCS.SetParameterValue(windowFs, WindowsAssemblyName.AssemblyParameterName, assemblyFS.Id);
                                }
                                else if (windowFs.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                                {
                                    ElementInfoCS.SetParameterValue(windowFs, DoorAssemblyName.AssemblyParameterName, assemblyFS.Id);
                                }
                                addGroupInstanceTrans.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(e);
            }
            
        }

        /// <summary>
        /// Returns the first type in the family whose width and height both lie within 0.0001 of
        /// the request, or null when none do. For example, with types of 3.0x4.0 and 3.5x4.0, a
        /// request for 3.5 and 4.00005 returns the second type.
        /// </summary>
        private FamilySymbol FindFamilySymbolInFamily(Family assemblyFamily, double requiredWidth, double requiredHeight)
        {
            FamilySymbol symbolFound = null;
            foreach (FamilySymbol currentType in assemblyFamily.Symbols)
            {
                double currentTypeWidth = 0;
                double currentTypeHeight = 0;
                GetDimensions(currentType, ref currentTypeWidth, ref currentTypeHeight);
                if (Math.Abs(requiredWidth - currentTypeWidth) <= 0.0001 && Math.Abs(requiredHeight - currentTypeHeight) <= 0.0001)
                {
                    symbolFound = currentType;
                    break;
                }
            }

            return symbolFound;
        }

        /// <summary>
        /// Follows SuperComponent links recursively and returns the outermost host. For a window
        /// nested in B, which is nested in C, the result is C. An instance with no super component
        /// returns itself. The cast throws if a super component is not a FamilyInstance.
        /// </summary>
        private Element GetSuperSuperComponent(FamilyInstance windowFi)
        {
            
            Element superSuperComponent = windowFi;
            if (windowFi.SuperComponent != null)
            {
                Element superComponent = windowFi.SuperComponent;
                FamilyInstance fiSuperComponent = (FamilyInstance)superComponent;
                superSuperComponent = this.GetSuperSuperComponent(fiSuperComponent);
                return superSuperComponent;
            }
            return superSuperComponent;
        }

        /// <summary>
        /// Builds a type name from display size strings and the separator pieces parsed from the
        /// linked type's name. The decimal part is dropped at the last '.', or at the last ',' when
        /// the first string has no '.'.
        /// </summary>
        private String FormatName(FamilySymbol assemblyFS, String nameLength, String nameHeigth)
        {
            String unitbk = String.Empty;
            String unit = String.Empty;
            String unitSpace = String.Empty;
            CategoryBrowserController.findUnitNameAddin(assemblyFS.Name,
                                                        ref unitbk, ref unit, ref unitSpace);
            if (unitSpace == "")
            {
                unitSpace = "x";
            }
            int len1 = nameLength.Length;
            int len2 = nameHeigth.Length;

            try
            {
                int k1 = nameLength.LastIndexOf('.');
                int k2 = nameHeigth.LastIndexOf('.');
                int k3 = nameLength.LastIndexOf(',');
                int k4 = nameHeigth.LastIndexOf(',');
                if (k1 == -1)
                {
                    len1 = k3;
                    len2 = k4;
                }
                else
                {
                    len1 = k1;
                    len2 = k2;
                }
            }
            catch
            {
            }
            // A string with no separator keeps its whole text. For example, "1200" gives -1 from
            // both lookups, and the length resets to 4.
            if (len1 < 0)
            {
                len1 = nameLength.Length;
            }
            if (len2 < 0)
            {
                len2 = nameHeigth.Length;
            }
            String nameString = String.Empty;
            if (unitbk.Length > 0)
            {
                unitbk = unitbk.Replace(" ", "");
                if (unitbk == "")
                {
                    unitbk = " ";
                }
            }
            // The same padding rule as in elementsAddedEvent: a single-space piece surrounds the
            // separator on both sides, and any other piece precedes it once.
            if (unitbk == " ")
            {
                nameString = nameLength.Substring(0, len1) + unitbk + unitSpace + unitbk + nameHeigth.Substring(0, len2) + unit;
            }
            else
            {
                nameString = nameLength.Substring(0, len1) + unitbk + unitSpace + nameHeigth.Substring(0, len2) + unit;
            }
            return nameString;
        }

        /// <summary>
        /// Packs an instance's id, a size-based name, its type's width and height, its host, and
        /// its location point into an ElementInsertionInfo. The element must be a FamilyInstance
        /// with a LocationPoint; otherwise the cast or the Point access throws.
        /// </summary>
        private ElementInsertionInfo GetWindowInsertInfo(ElementId windowId, Document doc)
        {
            Element windowElement = ElementInfoCS.GetElement(doc, windowId);
            FamilyInstance windowFi = (FamilyInstance)windowElement;
            FamilySymbol windowFs = windowFi.Symbol;

            string nameWidth = windowElement.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
            string nameHeigth = windowElement.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();
            
            // Length and Heigth come from the type, not the instance, while the name text comes
            // from the instance's display values.
            double windowWidth = (double)ElementInfoCS.GetParameterValue(windowFs, BuiltInParameter.FAMILY_WIDTH_PARAM);
            double windowHeigth = (double)ElementInfoCS.GetParameterValue(windowFs, BuiltInParameter.FAMILY_HEIGHT_PARAM);


            int nameCutLenght1 = 0;
            int nameCutLenght2 = 0;
            
            int k1 = nameWidth.LastIndexOf('.');
            int k2 = nameHeigth.LastIndexOf('.');
            int k3 = nameWidth.LastIndexOf(',');
            int k4 = nameHeigth.LastIndexOf(',');
            if (k1 == -1)
            {
                nameCutLenght1 = k3;
                nameCutLenght2 = k4;
            }
            else
            {
                nameCutLenght1 = k1;
                nameCutLenght2 = k2;
            }

            // This fixed " x " form is replaced in both branches below by the version built from
            // the unit pieces.
            string widthAllname = nameWidth.Substring(0, nameCutLenght1) + " x " + nameHeigth.Substring(0, nameCutLenght2);

            String unitbk = String.Empty;
            String unit = String.Empty;
            String unitSpace = String.Empty;
            CategoryBrowserController.findUnitNameAddin(windowFs.Name,
                                                        ref unitbk, ref unit, ref unitSpace);
            if (unitSpace == "")
            {
                unitSpace = "x";
            }
            if (unitbk.Length > 0)
            {
                unitbk = unitbk.Replace(" ", "");
                if (unitbk == "")
                {
                    unitbk = " ";
                }
            }
            if (unitbk == " ")
            {
                widthAllname = nameWidth.Substring(0, nameCutLenght1) + unitbk + unitSpace + unitbk + nameHeigth.Substring(0, nameCutLenght2) + unit;
            }
            else
            {
                widthAllname = nameWidth.Substring(0, nameCutLenght1) + unitbk + unitSpace + nameHeigth.Substring(0, nameCutLenght2) + unit;
            }
            LocationPoint locationFi = windowElement.Location as LocationPoint;
            XYZ insertionPoint = locationFi.Point;


            ElementInsertionInfo insertInfo = new ElementInsertionInfo();

            insertInfo.Id = windowElement.Id;
            insertInfo.Name = widthAllname;
            insertInfo.Length = windowWidth;
            insertInfo.Heigth = windowHeigth;
            insertInfo.Host = ((FamilyInstance)windowElement).Host;
            insertInfo.InsertionPoint = insertionPoint;
            insertInfo.TempLinePoint1 = insertionPoint;

            // subsequent translations on the desired lines.
            XYZ movePoint = new XYZ(0, 0, 0);
            // An unhosted element keeps TempLinePoint2 at the origin. A hosted one gets its
            // insertion point moved 10 internal units along the wall's orientation. For example, a
            // point at (5,2,0) with orientation (0,1,0) becomes (5,12,0).
            if (((FamilyInstance)windowElement).Host != null)
            {
                // The host is cast to Wall, so a host of any other kind throws
                // InvalidCastException here.
                XYZ orientation = ((Wall)((FamilyInstance)windowElement).Host).Orientation;
                movePoint = new XYZ(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
                movePoint = movePoint + (orientation * 10.0);
            }
            insertInfo.TempLinePoint2 = movePoint;

            return insertInfo;
        }
        /// <summary>
        /// Treats the pair as equal when the linked type's width or height is 0.1 or less, so such
        /// a type is never replaced. Otherwise, both sizes must match within 0.0001. For example,
        /// 3.0x4.0 against 3.0x4.00005 gives true, while 3.0x4.0 against 3.0x4.1 gives false.
        /// </summary>
        public bool IsWindowAndAssemblyEqual(ElementId windowId, ElementId assemblyId, Document doc)
        {
            Element windowElement = ElementInfoCS.GetElement(doc, windowId);

            Element assemblyElement = ElementInfoCS.GetElement(doc, assemblyId);
            double windowWidth = 0;
            double windowHeight = 0;
            double assemblyWidth = 0;
            double assemblyHeight = 0;
            GetDimensions(windowElement, ref windowWidth, ref windowHeight);
            GetDimensions(assemblyElement, ref assemblyWidth, ref assemblyHeight);

            if(assemblyHeight<=0.1 || assemblyWidth <= 0.1)
            {
                return true;
            }
            if (Math.Abs(windowWidth - assemblyWidth) <= 0.0001 && Math.Abs(windowHeight - assemblyHeight) <= 0.0001)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same test as the id overload, but takes the window's type directly instead of looking it
        /// up by id.
        /// </summary>
        public bool IsWindowAndAssemblyEqual(FamilySymbol window, ElementId assemblyId, Document doc)
        {
            Element assemblyElement = ElementInfoCS.GetElement(doc, assemblyId);
            double windowWidth = 0;
            double windowHeight = 0;
            double assemblyWidth = 0;
            double assemblyHeight = 0;
            GetDimensions(window, ref windowWidth, ref windowHeight);
            GetDimensions(assemblyElement, ref assemblyWidth, ref assemblyHeight);

            if (assemblyHeight <= 0.1 || assemblyWidth <= 0.1)
            {
                return true;
            }
            if (Math.Abs(windowWidth - assemblyWidth) <= 0.0001 && Math.Abs(windowHeight - assemblyHeight) <= 0.0001)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Resolves a symbol from the element, which is either the element itself or the instance's
        /// type. It reads the element's own width and height and substitutes the symbol's values
        /// only when both are exactly zero. For any other element kind, the symbol stays null and
        /// is passed on to GetParameterValue.
        /// </summary>
        public void GetDimensions(Element windowElement, ref double windowWidth, ref double windowHeight)
        {
            FamilySymbol windowFs = null;
            if (windowElement is FamilySymbol)
            {
                windowFs = (FamilySymbol)windowElement;
            }

            if (windowElement is FamilyInstance)
            {
                FamilyInstance windowTmpFi = (FamilyInstance)windowElement;
                windowFs = windowTmpFi.Symbol;
            }

            double windowElementWidth = (double)ElementInfoCS.GetParameterValue(windowElement, BuiltInParameter.FAMILY_WIDTH_PARAM);
            double windowElementHeight = (double)ElementInfoCS.GetParameterValue(windowElement, BuiltInParameter.FAMILY_HEIGHT_PARAM);

            double windowFsWidth = (double)ElementInfoCS.GetParameterValue(windowFs, BuiltInParameter.FAMILY_WIDTH_PARAM);
            double windowFsHeight = (double)ElementInfoCS.GetParameterValue(windowFs, BuiltInParameter.FAMILY_HEIGHT_PARAM);


            if (windowElementWidth == 0 && windowElementHeight == 0)
            {
                windowWidth = windowFsWidth;
                windowHeight = windowFsHeight;
                return;
            }
            windowWidth = windowElementWidth;
            windowHeight = windowElementHeight;
        }
        /// <summary>
        /// Casts the element to FamilyInstance, so passing a FamilySymbol throws
        /// InvalidCastException. Only the width display text is checked against "0.0" or "0,0" to
        /// decide whether the type's strings replace both values.
        /// </summary>
        public void GetNameDimensions(Element element, ref String stringWidth, ref String stringHeight)
        {
            FamilySymbol windowFs = null;
            FamilyInstance windowTmpFi = (FamilyInstance)element;
            windowFs = windowTmpFi.Symbol;

            if (windowFs != null)
            {
                String nameWidth = element.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
                String nameHeigth = element.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();

                String nameWidthFs = windowFs.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
                String nameHeigthFs = windowFs.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();

                if (nameWidth == "0.0" || nameWidth == "0,0")
                {
                    stringWidth = nameWidthFs;
                    stringHeight = nameHeigthFs;
                    return;
                }

                stringWidth = nameWidth;
                stringHeight = nameHeigth;
                return;
            }
            // Reached only when the instance has no Symbol, and reads the display strings from the
            // element itself.
            stringWidth = element.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
            stringHeight = element.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();
        }
        /// <summary>
        /// Duplicates the linked type under a unique size-based name, sets its width and height,
        /// and stores its id in both the type's and the instance's assembly parameters. The
        /// duplicate is made before the sub-transaction starts. The element must be a
        /// FamilyInstance, or the cast near the end throws.
        /// </summary>
        public void CreateNewAssembly(Element windowElement, Element assemblyElement, Document doc)
        {
            FamilySymbol assemblyFS = (FamilySymbol)assemblyElement;
            Family currentFamily = assemblyFS.Family;

            double windowWidth = 0;
            double windowHeight = 0;
            // These starting values are overwritten by GetNameDimensions before use.
            String nameWidth = "0.0";
            String nameHeight = "0.0";
            
            GetDimensions(windowElement, ref windowWidth, ref windowHeight);
            GetNameDimensions(windowElement, ref nameWidth, ref nameHeight);

            String nameString = FormatName(assemblyFS, nameWidth, nameHeight);

            FamilySymbol newAssemblyType = null;
            // The plain name is used when it is accepted; otherwise suffixes " 1", " 2" and so on
            // are tried until one is accepted.
            if (FamilySymbolUtilities.IsFamilyTypeNameValid(nameString, currentFamily))
            {
                newAssemblyType = (FamilySymbol)assemblyFS.Duplicate(nameString);
            }
            else
            {
                int cont = 1;
                String newName = nameString;
                newName = newName + " " + cont;
                while (!FamilySymbolUtilities.IsFamilyTypeNameValid(newName, currentFamily))
                {
                    newName = nameString;
                    cont = cont + 1;
                    newName = newName + " " + cont;
                }
                newAssemblyType = (FamilySymbol)assemblyFS.Duplicate(newName);
            }

            SubTransaction addGroupInstanceTrans = new SubTransaction(doc);
            addGroupInstanceTrans.Start();
            // two sizes (length and altura)

            ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.FAMILY_WIDTH_PARAM, windowWidth);
            ElementInfoCS.SetParameterValue(newAssemblyType, BuiltInParameter.FAMILY_HEIGHT_PARAM, windowHeight);

            FamilyInstance windowFi = (FamilyInstance)windowElement;
            if (windowFi.Symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                ElementInfoCS.SetParameterValue(windowFi.Symbol, WindowsAssemblyName.AssemblyParameterName, newAssemblyType.Id);
                ElementInfoCS.SetParameterValue(windowFi, WindowsAssemblyName.AssemblyParameterName, newAssemblyType.Id);
            }
            else if(windowFi.Symbol.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
            {
                ElementInfoCS.SetParameterValue(windowFi.Symbol, DoorAssemblyName.AssemblyParameterName, newAssemblyType.Id);
                ElementInfoCS.SetParameterValue(windowFi, DoorAssemblyName.AssemblyParameterName, newAssemblyType.Id);
            }

            addGroupInstanceTrans.Commit();
        }
        /// <summary>
        /// Builds a type's default name from its own display width and height with their decimals
        /// cut by getWithoutEmptyDecimals. These are joined by the separator pieces parsed from the
        /// type's own name, using the same padding rule as FormatName.
        /// </summary>
        private String FormatDefaultName(FamilySymbol elementFs)
        {

            String unitbk = String.Empty;
            String unit = String.Empty;
            String unitSpace = String.Empty;

            double w1 = (double)elementFs.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble();
            double w2 = (double)elementFs.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsDouble();

            String widthText = elementFs.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsValueString();
            String heightText = elementFs.get_Parameter(BuiltInParameter.FAMILY_HEIGHT_PARAM).AsValueString();
            getWithoutEmptyDecimals(w1, w2, ref widthText, ref heightText);

            CategoryBrowserController.findUnitNameAddin(elementFs.Name,
                                                        ref unitbk, ref unit, ref unitSpace);
            
            if (unitSpace == "")
            {
                unitSpace = "x";
            }
            String nameString = String.Empty;
            if (unitbk.Length > 0)
            {
                unitbk = unitbk.Replace(" ", "");
                if (unitbk == "")
                {
                    unitbk = " ";
                }
            }

            if (unitbk == " ")
            {
                nameString = widthText + unitbk + unitSpace + unitbk + heightText + unit;
            }
            else
            {
                nameString = widthText + unitbk + unitSpace + heightText + unit;
            }
            return nameString;
        }
        /// <summary>
        /// Cuts both strings at their last comma when both contain one, and otherwise cuts both at
        /// their last '.'. This drops any decimal part, not only zeros: "1200,0" and "1500,0" give
        /// "1200" and "1500", and "1200.5" gives "1200". A string with neither separator makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public void getWithoutEmptyDecimals(double number1, double number2,
                                            ref String stringNumber1, ref String stringNumber2)
        {
            String streNumber1 = number1.ToString();
            String streNumber2 = number2.ToString();
            int k1 = streNumber1.Length;
            int k2 = streNumber2.Length;

            int w1 = streNumber1.Length;
            int w2 = streNumber2.Length;

            k1 = stringNumber1.LastIndexOf(',');
            k2 = stringNumber2.LastIndexOf(',');

            w1 = stringNumber1.LastIndexOf('.');
            w2 = stringNumber2.LastIndexOf('.');

            if (k1 != -1 && k2 != -1)
            {
                stringNumber1 = stringNumber1.Substring(0, k1);
                stringNumber2 = stringNumber2.Substring(0, k2);
            }
            else
            {
                    stringNumber1 = stringNumber1.Substring(0, w1);
                    stringNumber2 = stringNumber2.Substring(0, w2);
            }
        }
        public string GetAdditionalInformation()
        {
            return "Automatically call assembly replacing";
        }
        /// <summary>
        /// Revit orders updater execution by this priority group.
        /// </summary>
        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPSystem;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterID;
        }
        public string GetUpdaterName()
        {
            return "Window's and door's assembly updater";
        }
        /// <summary>
        /// Registers the updater only once per id, so repeated calls never add duplicate triggers.
        /// Passing true marks it optional, which lets documents open without warnings when the
        /// add-in is absent. Only geometry changes on the windows and doors categories trigger it.
        /// </summary>
        public static void RegisterUpdater(AddInId addInId)
        {
            IUpdater myUpdater = new WindowUpdater(addInId);
      
            if (!UpdaterRegistry.IsUpdaterRegistered(myUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(myUpdater, true);
          
                ElementFilter categoryWindowFilter = new ElementCategoryFilter(BuiltInCategory.OST_Windows);
                ElementFilter categoryDoorFilter = new ElementCategoryFilter(BuiltInCategory.OST_Doors);

                UpdaterRegistry.AddTrigger(myUpdater.GetUpdaterId(), categoryWindowFilter, Element.GetChangeTypeGeometry());
                UpdaterRegistry.AddTrigger(myUpdater.GetUpdaterId(), categoryDoorFilter, Element.GetChangeTypeGeometry());
            }
        }
        /// <summary>
        /// A fresh instance yields the same id because of the fixed Guid, so it matches the
        /// registration made by RegisterUpdater; nothing happens when no such updater is
        /// registered.
        /// </summary>
        public static void UnregisterUpdater(AddInId addInId)
        {
            IUpdater myUpdater = new WindowUpdater(addInId);
      
            if (UpdaterRegistry.IsUpdaterRegistered(myUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.UnregisterUpdater(myUpdater.GetUpdaterId());
            }
        }
    }
}
