using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
	public class CategoryBrowserController
	{
		private ExternalCommandData _commandData;
		private ElementId _selectedElementId;
		private ElementId _selectedAssemblyId;

		private List<int> _selectedElementsIds;

		private System.Windows.Forms.Form _BIDForm;
		public int selectedWindowElementIntId;
		public NewTypeNaming ntn;
		private bool addWindow;

		bool keepOldDimensions = true;

		public CategoryBrowserController() 
		{
		}

        public void Initialize(ExternalCommandData commandData, ElementId categoryId, List<int> selectedElementsIds, System.Windows.Forms.Form parentForm)
        {
            this._commandData = commandData;
            _BIDForm = parentForm;
            this._selectedElementsIds = selectedElementsIds;
        }

		public void Initialize(ExternalCommandData commandData)
		{
			this._commandData = commandData;
		}

		public void itemSelected(Object sender, EventArgs e)
		{
			ListView lv = (ListView)sender;
			if (lv.SelectedItems.Count == 1)
			{
				ListViewItem window = lv.SelectedItems[0];
				_selectedElementId = (ElementId)window.Tag;
			}
		}

		public void cbKeepOldDimensionsCheckedChanged(Object sender, EventArgs e)
		{
			CheckBox checkB = (CheckBox)sender;
			keepOldDimensions = checkB.Checked;
		}

		public void editFamilyCall(Object sender, EventArgs e)
		{
		}

		public void SetAddWindow(bool value)
		{
			this.addWindow = value;
		}

        public void replaceWithWindowCall(Object sender, EventArgs e)
		{
			if (keepOldDimensions)
			{
				replaceWithWindowOldDimension(_selectedElementId);
			}
			else
			{
				replaceWithWindowNewDimension(_selectedElementId);
			}
		}

		public void replaceWithWindowNewDimension(ElementId selectedElementId)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			List<SelectedElementsInfo> selectedElementsInfo = new List<SelectedElementsInfo>();
			foreach (int id in _selectedElementsIds)
			{
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
				FamilyInstance fi = (FamilyInstance)e;
				LocationPoint locationPoint = e.Location as LocationPoint;
				double rotation = locationPoint.Rotation;
				XYZ facingOrientation = fi.FacingOrientation;
				XYZ handOrientation = fi.HandOrientation;
				SelectedElementsInfo selInfo = new SelectedElementsInfo(e.Id, locationPoint.Point, fi.Host, facingOrientation, rotation, handOrientation);
				selectedElementsInfo.Add(selInfo);
			}

			Element el = ElementInfoCS.GetElement(doc, selectedElementId);

			FamilySymbol header = (FamilySymbol)el;
			int hostingBehaviourNewFamily = (int)ElementInfoCS.GetParameterValue(header.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);

			List<int> newWindowsList = new List<int>();
			foreach (SelectedElementsInfo selInfo in selectedElementsInfo)
			{
				// Each element gets its own transaction, named after its id. A failure rolls back
				// only that element, and CantReplaceWarningSwallower handles the warnings raised
				// while it runs.
				Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, selInfo.Id.ToString());
				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
				failOpt.SetClearAfterRollback(true);
				transaction.SetFailureHandlingOptions(failOpt);
				try
				{
					transaction.Start();
				}
				catch
				{
				}

				Element e= ElementInfoCS.GetElement(doc, selInfo.Id);
				int hostingBehaviourSelectedFamilyInstance = (int)ElementInfoCS.GetParameterValue(((FamilyInstance)e).Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				// Hosted and unhosted families cannot be swapped with ChangeTypeId. In that case
				// an unhosted family gets a new free instance at the old point, and the type is
				// changed in place only when both families host the same way.
				if (hostingBehaviourSelectedFamilyInstance != hostingBehaviourNewFamily)
				{
					if (hostingBehaviourNewFamily == 0)
					{
						FamilyInstance fi = doc.Create.NewFamilyInstance(selInfo.InsertionPoint, header, el.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
						if (!fi.FacingOrientation.IsAlmostEqualTo(selInfo.FacingOrientation))
						{
							fi.flipFacing();
						}
						if (fi.CanFlipHand)
						{
							if (!fi.HandOrientation.IsAlmostEqualTo(selInfo.HandOrientation))
							{
								fi.flipHand();
							}
						}

						XYZ p0 = selInfo.InsertionPoint;
						XYZ p1 = p0 + XYZ.BasisZ;
						Autodesk.Revit.DB.Line axis = doc.Application.Create.NewLineBound(p0, p1);

						// The new instance is rotated by the old element's stored rotation after
						// facing and hand are matched.
						ElementTransformUtilities.RotateElement(doc, fi.Id, axis, selInfo.Rotation, true);

						newWindowsList.Add(fi.Id.IntegerValue);
					}
					// A free-standing element cannot take a hosted type. It is skipped and left in
					// place, and its transaction is never committed.
					if (hostingBehaviourSelectedFamilyInstance == 0)
					{
						continue;
					}
				}
				else
				{
					e.ChangeTypeId(header.Id);
				}

				ElementId assemblyId = GetAssemblyId(e);
				if (assemblyId != null)
				{
					Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
					if (!IsWindowAndAssemblyEqual(e.Id, assemblyId, doc))
					{
						SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(doc);
						subTransaction.Start();
						CreateNewAssembly(e, assemblyElement, doc);
						subTransaction.Commit();
					}
				}

				try
				{
					transaction.Commit();
				}
				catch
				{
				}
			}

			_BIDForm.Close();
		}

		public void replaceWithWindowOldDimension(ElementId windowId)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			Element window = ElementInfoCS.GetElement(doc, windowId);
			NewTypeNaming ntn = null;

			// The categories OST_Windows and OST_Doors pick the windows or the doors naming file. Any
			// other category leaves ntn null, and default size-based names are used.
			if (window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
			{
				ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
			}
			else if (window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
			{
				ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
			}

			if (ntn != null)
			{
				// A stored name equal to DefaultString means no custom naming is set, so default
				// size-based names are used instead.
				if (ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
			}

			FamilySymbol header = (FamilySymbol)window;

			// windows to replace
			List<ElementInsertionInfo> elementInsertList = new List<ElementInsertionInfo>();

			string nextId = "";
			if (ntn != null)
			{
				nextId = ntn.Suffix;
				// An empty stored suffix starts the sequence at "a".
				if (nextId == "")
				{
					nextId = "a";
				}
			}
			foreach (int id in _selectedElementsIds)
			{
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;
				string name = "";

				if (ntn != null)
				{
					// The suffix is advanced until the family has no type using it. It then moves
					// one step further, so the next element never reuses it.
					while (!StringUtilities.isValidSymbol(ntn.Separator, nextId, header.Family))
					{
						nextId = StringUtilities.getNextSymbolFromSymbol(nextId);
					}
					name = ntn.Name + ntn.Separator + nextId;
					nextId = StringUtilities.getNextSymbolFromSymbol(nextId);
				}
				else
				{
					name = FormatDefaultName(fs, e, header.Family, doc);
				}
				ElementInsertionInfo elementInsertInfo = getElementInsertionInfo(fi, name);
				elementInsertInfo.FamilyFS = fs;
				elementInsertList.Add(elementInsertInfo);
			}
			Element windowTypeElement = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol header2 = (FamilySymbol)windowTypeElement;
			Family headerFamily = header2.Family;

			ElementId assemblyId = GetAssemblyId(windowTypeElement);
			List<int> newWindowsList = new List<int>();
			foreach (ElementInsertionInfo info in elementInsertList)
			{
				Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, info.Name + " - " + info.Id.ToString());
				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				try
				{
					failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
					failOpt.SetClearAfterRollback(true);
					transaction.SetFailureHandlingOptions(failOpt);
					try
					{
						transaction.Start();
					}
					catch
					{
					}
				}
				catch
				{

				}

				FamilySymbol newType = null;
				// Without an assembly, any type in the target family with the same width and
				// height is reused. With an assembly, the type must also point at a sill type of
				// that assembly family with a matching size or no size.
				if (assemblyId == null)
				{
					newType = FindFamilySymbolInFamily(headerFamily, info, doc);
				}
				else
				{
					newType = FindFamilySymbolInFamilyHavingAssemblyNew(headerFamily, assemblyId, info.Length, info.Heigth);
				}

				if (newType == null)
				{
					SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(_commandData.Application.ActiveUIDocument.Document);
					subTransaction.Start();
					if (FamilySymbolUtilities.IsFamilyTypeNameValid(info.Name, header2.Family))
					{
						newType = (FamilySymbol)header2.Duplicate(info.Name);
					}
					else
					{
						// When the name is taken, " 1", " 2" and so on are appended until it is
						// free. For example, "W-a" becomes "W-a 2" if "W-a" and "W-a 1" both
						// exist.
						int increment = 1;
						string name = info.Name;
						name = name + " " + increment.ToString();
						while (!FamilySymbolUtilities.IsFamilyTypeNameValid(name, header2.Family))
						{
							name = info.Name;
							increment++;
							name = name + " " + increment.ToString();
						}
						newType = (FamilySymbol)header2.Duplicate(name);
					}
					try
					{
						subTransaction.Commit();
					}
					catch
					{
					}

					// info.Length and info.Heigth are in rounded project units and must be
					// converted back to internal units before they are written.
					double width1 = MyUnit.CovertToAPI(info.Length, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
					double height1 = MyUnit.CovertToAPI(info.Heigth, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
					ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_HEIGHT, height1);
					ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_WIDTH, width1);


					ElementId assembID = GetAssemblyId(newType);
					if (assembID != null)
					{
						Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);

						FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;
						bool allGood = true;

						// When the assembly's size is locked, the new type simply points at the
						// existing assembly type, and the resize step below is skipped.
						if (IsWindowAndAssemblyEqual(info.FamilyFS.Id, assemblyId, doc) == false)
						{
							if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc))
							{
								CreateFromExistingAssembly(newType, assemblySymbol, doc);
								allGood = false;
							}
						}
						if (allGood == true)
						{
							Element assemblyElement1 = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);

							FamilySymbol assemblySymbol1 = (FamilySymbol)assemblyElement1;
							FamilySymbol sillAssembly1 = null;

							sillAssembly1 = FindFamilySymbolInFamily(assemblySymbol1.Family, info.Length, info.Heigth, doc);
							SubTransaction subTransaction1 = new Autodesk.Revit.DB.SubTransaction(_commandData.Application.ActiveUIDocument.Document);
							subTransaction1.Start();
							if (sillAssembly1 == null)
							{
								CreateNewAssembly(newType, assemblyElement1, doc);
							}
							else
							{
								CreateFromExistingAssembly(newType, sillAssembly1, doc);
							}
							try
							{
								subTransaction1.Commit();
							}
							catch
							{
							}
						}
					}
				}
				else
				{
					// the found type takes the assembly type sized like the replaced element

					ElementId assembID = GetAssemblyId(newType);
					if (assembID != null)
					{
						Element assemblyElement1 = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assembID);

						FamilySymbol assemblySymbol1 = (FamilySymbol)assemblyElement1;
						FamilySymbol sillAssembly1 = null;

						sillAssembly1 = FindFamilySymbolInFamily(assemblySymbol1.Family, info.Length, info.Heigth, doc);
						SubTransaction subTransaction1 = new Autodesk.Revit.DB.SubTransaction(_commandData.Application.ActiveUIDocument.Document);
						subTransaction1.Start();
						if (sillAssembly1 == null)
						{
							CreateNewAssembly(newType, assemblyElement1, doc);
						}
						else
						{
							CreateFromExistingAssembly(newType, sillAssembly1, doc);
						}
						try
						{
							subTransaction1.Commit();
						}
						catch
						{
						}
					}
				}

				// A temporary model line is drawn and then deleted around the swap. Its endpoints
				// come from getElementInsertionInfo.
				ModelLine tempLine = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);
				Element el1 = ElementInfoCS.GetElement(doc, info.Id);
				int hostingBehaviourSelectedFamilyInstance2 = (int)ElementInfoCS.GetParameterValue(((FamilyInstance)el1).Symbol.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				int hostingBehaviourNewFamily2 = (int)ElementInfoCS.GetParameterValue(newType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				if (hostingBehaviourNewFamily2 != hostingBehaviourSelectedFamilyInstance2)
				{
					// hosted to not hosted
					if(hostingBehaviourNewFamily2 == 0)
					{
						ElementInfoCS.DeleteElement(doc, tempLine);
						ElementInfoCS.DeleteElement(doc, info.Id);

						FamilyInstance fi = doc.Create.NewFamilyInstance(info.InsertionPoint, newType, windowTypeElement.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
						if (!fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
						}
						if (fi.CanFlipHand)
						{
							if (!fi.HandOrientation.IsAlmostEqualTo(info.HandOrientation))
							{
								fi.flipHand();
							}
						}

						XYZ p0 = info.InsertionPoint;
						XYZ p1 = p0 + XYZ.BasisZ;
						Autodesk.Revit.DB.Line axis = doc.Application.Create.NewLineBound(p0, p1);

						ElementTransformUtilities.RotateElement(doc, fi.Id, axis, info.Rotation, true);
					}
					// As above, a free element cannot become hosted. It is skipped after the
					// temporary line is removed.
					if (hostingBehaviourSelectedFamilyInstance2 == 0)
					{
						ElementInfoCS.DeleteElement(doc, tempLine);
						continue;
					}
				}
				else
				{
					Element el2 = ElementInfoCS.GetElement(doc, info.Id);
					el2.ChangeTypeId(newType.Id);

					ElementInfoCS.DeleteElement(doc, tempLine);
				}

				try
				{
					transaction.Commit();
				}
				catch
				{
				}
			}

			// The naming state is saved after every run. When no custom naming was in use, a
			// DefaultString record is written back, which resets the file.
			if (ntn != null)
			{
				if (window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
				}
				
			}
			else
			{
				ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
				if (window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ApplicationData.SerializeXml(ntn, TypeNamingXML.DoorsTypeNamingFile);
				}
			}

			_BIDForm.Close();
		}

		public static ElementId GetAssemblyId(Element window)
		{
			ElementId valueAssemblyOne = null;
			ElementId valueAssemblySecond = null;

			if (window is FamilyInstance)
			{
				FamilyInstance fi = window as FamilyInstance;
				valueAssemblySecond = (ElementId)ElementInfoCS.GetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName);
				valueAssemblyOne = (ElementId)ElementInfoCS.GetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName);
			}
			else if (window is FamilySymbol)
			{
				valueAssemblySecond = (ElementId)ElementInfoCS.GetParameterValue(window, WindowsAssemblyName.AssemblyParameterName);
				valueAssemblyOne = (ElementId)ElementInfoCS.GetParameterValue((FamilySymbol)window, WindowsAssemblyName.AssemblyParameterName);
			}

			// The assembly id is read from the instance and from its type. A value set on only one
			// of them wins. When both are set, they must be the same reference, or the result is
			// null.
			if (valueAssemblyOne != null && valueAssemblySecond == null)
			{
				return valueAssemblyOne;
			}
			else if (valueAssemblyOne == null && valueAssemblySecond != null)
			{
				return valueAssemblySecond;
			}
			else if (valueAssemblyOne != null && valueAssemblySecond != null && valueAssemblyOne == valueAssemblySecond)
			{
				return valueAssemblySecond;
			}
			else
			{
				return null;
			}
		}

		public void replaceWithDoorCall(Object sender, EventArgs e)
		{
			if (keepOldDimensions)
			{
				replaceWithWindowOldDimension(_selectedElementId);
			}
			else
			{
				replaceWithWindowNewDimension(_selectedElementId);
			}
		}

		public void replaceWithSkylightCall(Object sender, EventArgs e)
		{
			if (keepOldDimensions)
			{
				replaceWithWindowOldDimension(_selectedElementId);
			}
			else
			{
				replaceWithWindowNewDimension(_selectedElementId);
			}
		}

		public void replaceCurtainWallWithWindowCall(Object sender, EventArgs e)
		{
			if (keepOldDimensions)
			{
				replaceCurtainWallWithWindowsOldDimension(_selectedElementId, addWindow);
			}
			else
			{
				replaceCurtainWallWithWindowsNewDimension(_selectedElementId, addWindow);
			}
		}

		public void replaceCurtainWallWithWindowsOldDimension(ElementId windowId, bool addWindow)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			UIDocument uidoc = new UIDocument(doc);

			List<ElementInsertionInfo> elementInsertList = new List<ElementInsertionInfo>();
			NewTypeNaming ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
			if (ntn != null)
			{
				if (ntn.Name == TypeNamingXML.DefaultString)
				{
					ntn = null;
				}
			}
			Element window = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol windowFamilysymbolF = (FamilySymbol)window;
			string lattestSymbol = "";
			if (ntn != null)
			{
				lattestSymbol = GetLastSymbol(ntn, windowFamilysymbolF);
			}
			foreach (int id in _selectedElementsIds)
			{
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
				Wall currtainWall = (Wall)e;

				String originalNameLength = currtainWall.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsValueString();
				String originalNameheigth = currtainWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsValueString();
				double originalLength = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
				double originalHeigth = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
				// The curtain wall's raw length and unconnected height are converted into project
				// units and rounded, so they compare with type sizes in the same form that
				// FindFamilySymbolInFamily uses.
				GetWidthAndHeightAsProjectUnits(currtainWall, out originalLength, out originalHeigth, originalLength, originalHeigth, doc);
				double heightOffset = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_BASE_OFFSET);

				string nameSyylable = "";

				if (ntn != null)
				{
					while (!StringUtilities.isValidSymbol(ntn.Separator, lattestSymbol, windowFamilysymbolF.Family))
					{
						lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
					}
					nameSyylable = ntn.Name + ntn.Separator + lattestSymbol;
					lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
				}
				else
				{
					string firstUnit = string.Empty;
					string secondUnit = string.Empty;
					string separator = string.Empty;
					getWithoutEmptyDecimals(originalLength, originalHeigth, ref originalNameLength, ref originalNameheigth);
					findUnitNameAddin(currtainWall.Name, ref firstUnit, ref secondUnit, ref separator);
					if (separator == "")
					{
						separator = "x";
					}
					if (firstUnit.Length > 0)
					{
						firstUnit = firstUnit.Replace(" ", "");
						if (firstUnit == "")
						{
							firstUnit = " ";
						}
					}
					if (firstUnit == " ")
					{
						nameSyylable = originalNameLength + firstUnit + separator + firstUnit + originalNameheigth + secondUnit;
					}
					else
					{
						nameSyylable = originalNameLength + firstUnit + separator + originalNameheigth + secondUnit;
					}
				}
				LocationCurve curve = currtainWall.Location as LocationCurve;

				Line lineWall = curve.Curve as Line;
				XYZ middlePoint = MyGeometry.GetMiddlePointOfCurve(lineWall);

				XYZ originalTempLinePoint1 = new XYZ(middlePoint.X, middlePoint.Y, middlePoint.Z + heightOffset);

				BoundingBoxXYZ curtainWallBoundingBox = currtainWall.get_BoundingBox(doc.ActiveView);
				Outline outline = new Outline(curtainWallBoundingBox.Min, curtainWallBoundingBox.Max);
				BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);

				FilteredElementCollector colector = new FilteredElementCollector(doc);
				IList<Element> walls = colector.WherePasses(bbfilter).OfCategory(BuiltInCategory.OST_Walls).ToElements();

				XYZ insertPoint = null;

				// searching for intersected walls

				XYZ tempLinePoint2 = new XYZ(originalTempLinePoint1.X, originalTempLinePoint1.Y, originalTempLinePoint1.Z);
				ElementInsertionInfo elementInsertInfo = new ElementInsertionInfo();

				List<Wall> parrallelWallsList = new List<Wall>();
				XYZ def1 = currtainWall.Orientation;
				bool isTRUE = false;
				foreach (Element ewall in walls)
				{
					if (ewall is Wall)
					{
						Wall wall = (Wall)ewall;
						if (wall.WallType.Kind != WallKind.Curtain)
						{
							LocationCurve wallLocationCurve = ewall.Location as LocationCurve;
							Line distantLine = wallLocationCurve.Curve as Line;
							Wall wall2 = (Wall)ewall;
							double th = GetWallThickness(wall2);
							// The point is pushed one wall thickness along the curtain wall's
							// orientation only to check that a bound line can be built. Walls
							// where that fails, such as a zero-length line, are skipped. The point
							// is reset after each wall.
							tempLinePoint2 = tempLinePoint2 + (def1 * th);
							try
							{
								_commandData.Application.Application.Create.NewLineBound(originalTempLinePoint1, tempLinePoint2);
							}
							catch (Exception rr)
							{
								DebugUtilities.WriteLine(rr);
								continue;
							}


							List<Face> facesWall = new List<Face>();
							MyGeometry.FindIntersectionsMethod(lineWall, ewall, ref facesWall, _commandData);
							if (IsLinesParallel(distantLine, lineWall) == true)
							{
								// add parrallel walls
								parrallelWallsList.Add(wall2);
							}

							tempLinePoint2 = originalTempLinePoint1;
						}
					}
				}
				// This parameter name is lower-case here and capitalised in the new-sizes path.
				// Whether both spellings find the same parameter depends on the family.
				Parameter extternalLayer = windowFamilysymbolF.get_Parameter("external_layer");
				bool extLayer = false;
				if (extternalLayer != null)
				{
					if (extternalLayer.AsInteger() == 0)
					{
						extLayer = true;
					}
				}
				if (parrallelWallsList.Count != 0)
				{
					if (parrallelWallsList.Count >= 1)
					{
						// When the window family's external_layer parameter is 0, the farthest
						// parallel wall becomes the host. Otherwise the nearest one does.
						// Distances are measured in plan at the height of the curtain wall's
						// midpoint.
						double dd1 = double.MaxValue;
						double dd1Max = double.MinValue;
						// the wall can be within 1 or 2 ext. walls
						for (int ss = 0; ss < parrallelWallsList.Count; ss++)
						{
							Line parallelWallLine = (Line)((LocationCurve)parrallelWallsList[ss].Location).Curve;
							IntersectionResult project = parallelWallLine.Project(originalTempLinePoint1);
							XYZ nearestPnt = project.XYZPoint;
							XYZ nearestPoint = MyGeometry.GetXYZWithZ(nearestPnt, originalTempLinePoint1.Z);
							double d1 = nearestPoint.DistanceTo(originalTempLinePoint1);
							if (extLayer == false)
							{
								if (d1 < dd1)
								{
									dd1 = d1;
									elementInsertInfo.Host = parrallelWallsList[ss];
									double th = GetWallThickness(parrallelWallsList[ss]);
									tempLinePoint2 = tempLinePoint2 + (def1 * th);
									isTRUE = true;
								}
							}
							else
							{
								if (d1 > dd1Max)
								{
									dd1Max = d1;
									elementInsertInfo.Host = parrallelWallsList[ss];
									double th = GetWallThickness(parrallelWallsList[ss]);
									tempLinePoint2 = tempLinePoint2 + (def1 * th);
									isTRUE = true;
								}
							}
						}
						// Any parallel wall at all marks the curtain wall as hosted, even when
						// none of the distance tests picked a host.
						isTRUE = true;
						elementInsertInfo.FacingFliped = currtainWall.Flipped;
						elementInsertInfo.Direction = def1;
						insertPoint = originalTempLinePoint1;
						if (elementInsertInfo.Host != null)
						{
							if (elementInsertInfo.Host.Location is LocationCurve)
							{
								insertPoint = (((LocationCurve)elementInsertInfo.Host.Location).Curve.Project(originalTempLinePoint1)).XYZPoint;
								insertPoint = new XYZ(insertPoint.X, insertPoint.Y, originalTempLinePoint1.Z);
							}
						}
					}
				}
				else
				{
					isTRUE = false;
				}

				if (!isTRUE)
				{
					// the wall is outside the host

					String messageCurrtainWallDoesNotHaveHost = Ac.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
					messageCurrtainWallDoesNotHaveHost = String.Format(messageCurrtainWallDoesNotHaveHost, currtainWall.Id.ToString());
					String messageBoxCaptionCurrtainWallDoesNotHaveHostError = Ac.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");
					DialogResult messageResultMessageAssemblyLockedWidthHeight = MessageBox.Show(messageCurrtainWallDoesNotHaveHost,
						messageBoxCaptionCurrtainWallDoesNotHaveHostError,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1);
					if (messageResultMessageAssemblyLockedWidthHeight == System.Windows.Forms.DialogResult.OK)
					{
						continue;
					}
				}

				elementInsertInfo.Id = currtainWall.Id;
				elementInsertInfo.Name = nameSyylable;
				elementInsertInfo.Length = originalLength;
				elementInsertInfo.Heigth = originalHeigth;
				elementInsertInfo.BaseOffset = heightOffset;

				elementInsertInfo.InsertionPoint = insertPoint;
				elementInsertInfo.TempLinePoint1 = originalTempLinePoint1;
				elementInsertInfo.TempLinePoint2 = tempLinePoint2;
				try
				{
					LocationPoint lp = (LocationPoint)window.Location;
					elementInsertInfo.Rotation = lp.Rotation;
				}
				catch (Exception fff)
				{
					DebugUtilities.WriteLine(fff);
				}
				elementInsertList.Add(elementInsertInfo);
			}

			Element elWindow = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol winFs = (FamilySymbol)elWindow;
			Family windowFamily = winFs.Family;

			List<int> newWindowsList = new List<int>();
			foreach(ElementInsertionInfo info in elementInsertList)
			{
				Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, info.Name + " - " + info.Id.ToString());
				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
				failOpt.SetClearAfterRollback(true);
				transaction.SetFailureHandlingOptions(failOpt);
				try
				{
					transaction.Start();
				}
				catch
				{
				}

				FamilySymbol newType = null;
				ElementId windowAssemblyId = GetAssemblyId(elWindow);
				if (windowAssemblyId != null)
				{
					if (IsWidthAndHeightReadOnlyNoMessageBox(windowAssemblyId, doc))
					{
						newType = FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(windowFamily, windowAssemblyId, info.Length, info.Heigth);
					}
					else
					{
						newType = FindFamilySymbolInFamilyHavingAssemblyNew(windowFamily, windowAssemblyId, info.Length, info.Heigth);
					}
				}
				else
				{
					newType = FindFamilySymbolInFamily(windowFamily, info, doc);
				}

				if (newType == null)
				{
					SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(doc);
					subTransaction.Start();
					if (FamilySymbolUtilities.IsFamilyTypeNameValid(info.Name, winFs.Family))
					{
						newType = (FamilySymbol)winFs.Duplicate(info.Name);
					}
					else
					{
						int increment = 1;
						string name = info.Name;
						name = name + " " + increment.ToString();
						while (!FamilySymbolUtilities.IsFamilyTypeNameValid(name, winFs.Family))
						{
							name = info.Name;
							increment++;
							name = name + " " + increment.ToString();
						}
						newType = (FamilySymbol)winFs.Duplicate(name);
					}
					subTransaction.Commit();
					doc.Regenerate();

					double width1 = MyUnit.CovertToAPI(info.Length, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
					double height1 = MyUnit.CovertToAPI(info.Heigth, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
					ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_HEIGHT, height1);
					ElementInfoCS.SetParameterValue(newType, BuiltInParameter.WINDOW_WIDTH, width1);

					doc.Regenerate();
				}

				ModelLine tempLine = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);
				// When the curtain wall is replaced rather than kept, it is deleted and the
				// transaction is committed and restarted before the window is placed. This makes
				// the wall's removal final before the new instance is created.
				if (addWindow == false)
				{
					ElementInfoCS.DeleteElement(doc, info.Id);
					try
					{
						transaction.Commit();
						transaction.Start();
					}
					catch
					{
					}
				}

				int hostingBehaviourNewFamily = (int)ElementInfoCS.GetParameterValue(windowFamily, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				List<int> newList = new List<int>();

				ElementId newwindowId = null;
				if (hostingBehaviourNewFamily == 0)
				{
					FamilyInstance fi = doc.Create.NewFamilyInstance(info.InsertionPoint, newType, elWindow.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
					// A curtain wall that is not flipped must end up facing away from its
					// orientation, and a flipped one must face along it. Facing and hand are
					// always flipped together.
					if (!info.FacingFliped)
					{
						if (fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					else
					{
						if (!fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					FixFamilyInstanceHandOrientation(fi, info);

					// The remaining angle between facing and the curtain wall's orientation is
					// applied as a rotation about the vertical axis through the insertion point.
					double angleAlign = fi.FacingOrientation.AngleTo(info.Direction);
					XYZ p0 = info.InsertionPoint;
					XYZ p1 = p0 + XYZ.BasisZ;
					Autodesk.Revit.DB.Line axis = doc.Application.Create.NewLineBound(p0, p1);
					ElementTransformUtilities.RotateElement(doc, fi.Id, axis, angleAlign, true);

					newWindowsList.Add(fi.Id.IntegerValue);
					newList.Add(fi.Id.IntegerValue);
					newwindowId = fi.Id;
				}
				else
				{
					FamilyInstance fi = doc.Create.NewFamilyInstance(info.InsertionPoint, newType, info.Host, info.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
					// Moving by a zero vector is a no-op move, called right after placement,
					// before the location point is reset.
					ElementTransformUtilities.MoveElement(fi, XYZ.Zero, true);

					LocationPoint locationPoint = fi.Location as LocationPoint;
					if (locationPoint != null)
					{
						if (!locationPoint.IsReadOnly)
						{
							try
							{
								locationPoint.Point = (info.InsertionPoint);
							}
							catch(Exception e)
							{
								DebugUtilities.WriteLine(e);
								String messageCantSetLocationPoint = Ac.Mui.Localization.GetString("messageCantSetLocationPoint");
								String messageBoxCaptionMessage = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");
								DialogResult messageResultMessageCantSetLocationPoint = MessageBox.Show(messageCantSetLocationPoint,
								messageBoxCaptionMessage,
								MessageBoxButtons.OK,
								MessageBoxIcon.Warning,
								MessageBoxDefaultButton.Button1);
							}
						}
					}

					if (!info.FacingFliped)
					{
						if (fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					else
					{
						if (!fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					FixFamilyInstanceHandOrientation(fi, info);

					newWindowsList.Add(fi.Id.IntegerValue);
					newList.Add(fi.Id.IntegerValue);
					newwindowId = fi.Id;
				}

				ElementInfoCS.DeleteElement(doc, tempLine);

				if (windowAssemblyId != null)
				{
					if (!IsWidthAndHeightReadOnlyNoMessageBox(windowAssemblyId, doc))
					{
						Element el1 = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, newwindowId);
						FamilyInstance selectedFi = (FamilyInstance)el1;

						ElementId assId1 = GetAssemblyId(selectedFi);

						Element newAssemblyE = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assId1);
						FamilySymbol assemblyFsNew = (FamilySymbol)newAssemblyE;

						if (IsWindowAndAssemblyEqual(newwindowId, assemblyFsNew.Id, doc) == false)
						{
							// resize assembly
							double windowWidth = 0;
							double windowHeight = 0;
							GetDimensions(el1, ref windowWidth, ref windowHeight, doc);
							FamilySymbol replaceWithAssemblyFs = FindFamilySymbolInFamily(assemblyFsNew.Family, windowWidth, windowHeight, doc);
							SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(doc);
							subTransaction.Start();
							if (replaceWithAssemblyFs == null)
							{
								CreateNewAssembly(el1, newAssemblyE, doc);
							}
							else
							{
								CreateFromExistingAssembly(selectedFi, replaceWithAssemblyFs, doc);
							}
							subTransaction.Commit();
						}
					}
				}


				List<int> newElList = new List<int>();
				newElList.Add(newwindowId.IntegerValue);
				ResizeAssemblyByWindowOne(newElList);	

				try
				{
					transaction.Commit();
				}
				catch
				{
				}
			}

			if (ntn != null)
			{
				ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
			}
			else
			{
				ntn = new NewTypeNaming(TypeNamingXML.DefaultString, TypeNamingXML.DefaultString, TypeNamingXML.DefaultString);
				ApplicationData.SerializeXml(ntn, TypeNamingXML.WindowsTypeNamingFile);
			}

			_BIDForm.Close();
		}

		public void replaceCurtainWallWithWindowsNewDimension(ElementId windowId, bool addWindow)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			UIDocument uidoc = new UIDocument(doc);

			List<ElementInsertionInfo> elementInsertList = new List<ElementInsertionInfo>();

			Element window = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol windowFamilysymbolF = (FamilySymbol)window;
			foreach (int id in _selectedElementsIds)
			{
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
				Wall currtainWall = (Wall)e;

				double originalLength = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.CURVE_ELEM_LENGTH);
				double originalHeigth = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_USER_HEIGHT_PARAM);
				double heightOffset = (double)ElementInfoCS.GetParameterValue(currtainWall, BuiltInParameter.WALL_BASE_OFFSET);

				LocationCurve curve = currtainWall.Location as LocationCurve;

				Line lineWall = curve.Curve as Line;
				XYZ middlePoint = MyGeometry.GetMiddlePointOfCurve(lineWall);

				XYZ originalTempLinePoint1 = new XYZ(middlePoint.X, middlePoint.Y, middlePoint.Z + heightOffset);

				BoundingBoxXYZ curtainWallBoundingBox = currtainWall.get_BoundingBox(doc.ActiveView);
				Outline outline = new Outline(curtainWallBoundingBox.Min, curtainWallBoundingBox.Max);
				BoundingBoxIntersectsFilter bbfilter = new BoundingBoxIntersectsFilter(outline);

				FilteredElementCollector colector = new FilteredElementCollector(doc);
				IList<Element> walls = colector.WherePasses(bbfilter).OfCategory(BuiltInCategory.OST_Walls).ToElements();

				XYZ insertPoint = null;

				// searching for intersected walls

				XYZ tempLinePoint2 = new XYZ(originalTempLinePoint1.X, originalTempLinePoint1.Y, originalTempLinePoint1.Z);
				ElementInsertionInfo elementInsertInfo = new ElementInsertionInfo();

				List<Wall> parrallelWallsList = new List<Wall>();
				XYZ def1 = currtainWall.Orientation;
				bool isTRUE = false;

				Parameter extternalLayer = windowFamilysymbolF.get_Parameter("External_Layer");
				bool extLayer = false;
				if (extternalLayer != null)
				{
					if (extternalLayer.AsInteger() == 0)
					{
						extLayer = true;
					}
				}
				foreach (Element ewall in walls)
				{
					if (ewall is Wall)
					{
						Wall wall = (Wall)ewall;
						if (wall.WallType.Kind != WallKind.Curtain)
						{
							LocationCurve wallLocationCurve = ewall.Location as LocationCurve;
							Line distantLine = wallLocationCurve.Curve as Line;
							Wall wall2 = (Wall)ewall;
							double th = GetWallThickness(wall2);
							tempLinePoint2 = tempLinePoint2 + (def1 * th);
							try
							{
								_commandData.Application.Application.Create.NewLineBound(originalTempLinePoint1, tempLinePoint2);
							}
							catch (Exception rr)
							{
								DebugUtilities.WriteLine(rr);
								continue;
							}

							List<Face> facesWall = new List<Face>();
							MyGeometry.FindIntersectionsMethod(lineWall, ewall, ref facesWall, _commandData);
							if (IsLinesParallel(distantLine, lineWall) == true)
							{
								// add parrallel walls
								parrallelWallsList.Add(wall2);
							}

							tempLinePoint2 = originalTempLinePoint1;
						}
					}
				}

				if (parrallelWallsList.Count != 0)
				{
					if (parrallelWallsList.Count >= 1)
					{
						double dd1 = double.MaxValue;
						double dd1Max = double.MinValue;
						// the wall can be within 1 or 2 ext. walls
						for (int ss = 0; ss < parrallelWallsList.Count; ss++)
						{
							Line parallelWallLine = (Line)((LocationCurve)parrallelWallsList[ss].Location).Curve;
							IntersectionResult project = parallelWallLine.Project(originalTempLinePoint1);
							XYZ nearestPnt = project.XYZPoint;
							XYZ nearestPoint = MyGeometry.GetXYZWithZ(nearestPnt, originalTempLinePoint1.Z);
							double d1 = nearestPoint.DistanceTo(originalTempLinePoint1);
							if (extLayer == false)
							{
								if (d1 < dd1)
								{
									dd1 = d1;
									elementInsertInfo.Host = parrallelWallsList[ss];
									double th = GetWallThickness(parrallelWallsList[ss]);
									tempLinePoint2 = tempLinePoint2 + (def1 * th);
									isTRUE = true;
								}
							}
							else
							{
								if (d1 > dd1Max)
								{
									dd1Max = d1;
									elementInsertInfo.Host = parrallelWallsList[ss];
									double th = GetWallThickness(parrallelWallsList[ss]);
									tempLinePoint2 = tempLinePoint2 + (def1 * th);
									isTRUE = true;
								}
							}
						}
						isTRUE = true;
						elementInsertInfo.FacingFliped = currtainWall.Flipped;
						elementInsertInfo.Direction = def1;
						insertPoint = originalTempLinePoint1;
						if (elementInsertInfo.Host != null)
						{
							if (elementInsertInfo.Host.Location is LocationCurve)
							{
								insertPoint = (((LocationCurve)elementInsertInfo.Host.Location).Curve.Project(originalTempLinePoint1)).XYZPoint;
								// The insertion point keeps the curtain wall's height, lowered by
								// 0.0032808398950131233 feet, which is exactly 1 mm.
								insertPoint = new XYZ(insertPoint.X, insertPoint.Y, originalTempLinePoint1.Z - 0.0032808398950131233);
							}
						}
					}
				}
				else
				{
					isTRUE = false;
				}

				if (!isTRUE)
				{
					// the wall is outside the host

					String messageCurrtainWallDoesNotHaveHost = Ac.Mui.Localization.GetString("messageCurrtainWallDoesNotHaveHost");
					messageCurrtainWallDoesNotHaveHost = String.Format(messageCurrtainWallDoesNotHaveHost, currtainWall.Id.ToString());
					String messageBoxCaptionCurrtainWallDoesNotHaveHostError = Ac.Mui.Localization.GetString("messageBoxCaptionCurrtainWallDoesNotHaveHostError");
					DialogResult messageResultMessageAssemblyLockedWidthHeight = MessageBox.Show(messageCurrtainWallDoesNotHaveHost,
						messageBoxCaptionCurrtainWallDoesNotHaveHostError,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1);
					if (messageResultMessageAssemblyLockedWidthHeight == System.Windows.Forms.DialogResult.OK)
					{
						continue;
					}
				}

				elementInsertInfo.Id = currtainWall.Id;
				elementInsertInfo.Length = originalLength;
				elementInsertInfo.Heigth = originalHeigth;
				elementInsertInfo.BaseOffset = heightOffset;

				elementInsertInfo.InsertionPoint = insertPoint;

				elementInsertInfo.TempLinePoint1 = originalTempLinePoint1;
				elementInsertInfo.TempLinePoint2 = tempLinePoint2;
				try
				{
					LocationPoint lp = (LocationPoint)window.Location;
					elementInsertInfo.Rotation = lp.Rotation;
				}
				catch (Exception fff)
				{
					DebugUtilities.WriteLine(fff);
				}
				elementInsertList.Add(elementInsertInfo);
			}

			Element elWindow = ElementInfoCS.GetElement(doc, windowId);
			FamilySymbol winFs = (FamilySymbol)elWindow;
			Family windowFamily = winFs.Family;

			List<int> newWindowsList = new List<int>();
			foreach (ElementInsertionInfo info in elementInsertList)
			{
				Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, info.Name + " - " + info.Id.ToString());
				FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
				failOpt.SetFailuresPreprocessor(new CantReplaceWarningSwallower());
				failOpt.SetClearAfterRollback(true);
				transaction.SetFailureHandlingOptions(failOpt);
				try
				{
					transaction.Start();
				}
				catch
				{
				}

				ModelLine tempLine = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);
				if (addWindow == false)
				{
					ElementInfoCS.DeleteElement(doc, info.Id);
				}
				// The temporary line is deleted before the window is placed. The keep-sizes path
				// removes it only afterwards.
				ElementInfoCS.DeleteElement(doc, tempLine);

				int hostingBehaviourNewFamily = (int)ElementInfoCS.GetParameterValue(windowFamily, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
				List<int> newList = new List<int>();

				ElementId newwindowId = null;
				if (hostingBehaviourNewFamily == 0)
				{
					// This path places the chosen type itself, so the new window keeps that type's
					// size and not the curtain wall's.
					FamilyInstance fi = doc.Create.NewFamilyInstance(info.InsertionPoint, winFs, elWindow.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
					if (!info.FacingFliped)
					{
						if (fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					else
					{
						if (!fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					FixFamilyInstanceHandOrientation(fi, info);

					double angleAlign = fi.FacingOrientation.AngleTo(info.Direction);
					XYZ p0 = info.InsertionPoint;
					XYZ p1 = p0 + XYZ.BasisZ;
					Autodesk.Revit.DB.Line axis = doc.Application.Create.NewLineBound(p0, p1);
					ElementTransformUtilities.RotateElement(doc, fi.Id, axis, angleAlign, true);

					newWindowsList.Add(fi.Id.IntegerValue);
					newList.Add(fi.Id.IntegerValue);
					newwindowId = fi.Id;
				}
				else
				{
					FamilyInstance fi = doc.Create.NewFamilyInstance(info.InsertionPoint, winFs, info.Host, info.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
					LocationPoint locationPoint = fi.Location as LocationPoint;
					if (locationPoint != null)
					{
						if (!locationPoint.IsReadOnly)
						{
							try
							{
								locationPoint.Point = (info.InsertionPoint);
							}
							catch (Exception e)
							{
								DebugUtilities.WriteLine(e);
								String messageCantSetLocationPoint = Ac.Mui.Localization.GetString("messageCantSetLocationPoint");
								String messageBoxCaptionMessage = Ac.Mui.Localization.GetString("messageBoxCaptionMessage");
								DialogResult messageResultMessageCantSetLocationPoint = MessageBox.Show(messageCantSetLocationPoint,
								messageBoxCaptionMessage,
								MessageBoxButtons.OK,
								MessageBoxIcon.Warning,
								MessageBoxDefaultButton.Button1);
							}
						}
					}

					if (!info.FacingFliped)
					{
						if (fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					else
					{
						if (!fi.FacingOrientation.IsAlmostEqualTo(info.Direction))
						{
							fi.flipFacing();
							fi.flipHand();
						}
					}
					FixFamilyInstanceHandOrientation(fi, info);

					newWindowsList.Add(fi.Id.IntegerValue);
					newList.Add(fi.Id.IntegerValue);
					newwindowId = fi.Id;
				}

				List<int> newElList = new List<int>();
				newElList.Add(newwindowId.IntegerValue);
				ResizeAssemblyByWindowOne(newElList);

				try
				{
					transaction.Commit();
				}
				catch
				{
				}
			}

			_BIDForm.Close();
		}

		/// <summary>
		/// Returns the type suffix after the separator with the highest value. Numbers are compared
		/// as integers and letters through LetterToNumber. For "-1", "-3" and "-b", the suffix
		/// returned depends on those values. Returns "" when the separator is empty or no type has
		/// a suffix.
		/// </summary>
		private string getLattestSymbol(string separator, Family _family)
		{
			List<string> symbols = new List<string>();
			int index = 0;
			if (separator != "")
			{
				string symble = "";
				foreach (FamilySymbol fs in _family.Symbols)
				{
					symble = StringUtilities.getSymbolsAfterSeparator(fs.Name, separator);
					if (symble != string.Empty)
					{
						symbols.Add(symble);
					}
					symble = string.Empty;
				}

				int max = 0;
				int convertedValue = 0;
				foreach (string symb in symbols)
				{
					bool isNum = false;
					int val = 0;
					try
					{
						val = Convert.ToInt32(symb);
						isNum = true;
					}
					catch (FormatException ee)
					{
						DebugUtilities.WriteLine(ee);
					}
					if (isNum)
					{
						convertedValue = val;
						if (convertedValue > max)
						{
							index = symbols.IndexOf(symb);
							max = convertedValue;
							continue;
						}
					}
					if (StringUtilities.IsLower(symb))
					{
						convertedValue = StringUtilities.LetterToNumberLower(symb);
						if (convertedValue > max)
						{
							index = symbols.IndexOf(symb);
							max = convertedValue;
							continue;
						}
					}
					else
					{
						if (StringUtilities.IsUpper(symb))
						{
							convertedValue = StringUtilities.LetterToNumber(symb);
							if (convertedValue > max)
							{
								index = symbols.IndexOf(symb);
								max = convertedValue;
								continue;
							}
						}
					}
				}
				if (symbols.Count == 0)
				{
					return "";
				}
				else
				{
					return symbols[index];
				}
			}
			else
			{
				return "";
			}
		}

		public bool IsLinesParallel(Line line1, Line line2)
		{
			XYZ dir1 = (MyGeometry.GetEndPoint(line1, 1) - MyGeometry.GetEndPoint(line1, 0));
			dir1 = dir1.Normalize();
			XYZ dir2 = (MyGeometry.GetEndPoint(line2, 1) - MyGeometry.GetEndPoint(line2, 0));
			dir2 = dir2.Normalize();
			// The squared length of the cross product of the two unit directions equals sin² of
			// the angle between them. A value below 0.001 means roughly 1.8 degrees or less, and
			// opposite directions also count as parallel.
			double factor = Math.Pow(dir1.CrossProduct(dir2).GetLength(), 2);

			if (Math.Abs(factor) < 0.001)
			{
				return true;
			}

			return false;
		}

		private bool isValidSymbol(NewTypeNaming ntn, FamilySymbol famFs)
		{
			List<string> allFamilySuffixes = StringUtilities.findFamilyTypesHavingSeparator(ntn.Separator, famFs.Family);

			if (allFamilySuffixes.Contains(ntn.Suffix))
			{
				return false;
			}
			return true;
		}

		public static bool isAllSelectedSkylights(List<int> _selectedElementsIds, ExternalCommandData _commandData)
		{
			try
			{
				bool allTrue = true;
				foreach (int id in _selectedElementsIds)
				{
					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						Element host = fi.Host;
						if (host is RoofBase)
						{
							continue;
						}
						else
						{
							allTrue = false;
							break;
						}
					}
					else
					{
						allTrue = false;
						break;
					}
				}
				return allTrue;
			}
			catch(Exception ee)
			{
				DebugUtilities.WriteLine(ee);
				return false;
			}
		}

		public static bool isAtLeastOneSkylightAndOneWindow(List<int> _selectedElementsIds, ExternalCommandData _commandData)
		{
			try
			{
				bool containsSkylight = false;
				bool containsWindow = false;
				foreach (int id in _selectedElementsIds)
				{
					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						Element host = fi.Host;
						if (host is RoofBase)
						{
							containsSkylight = true;
						}
						else
						{
							containsWindow = true;
						}
					}
				}

				if (containsWindow)
				{
					return containsSkylight;
				}
				return false;
			}
			catch (Exception ee)
			{
				DebugUtilities.WriteLine(ee);
				return false;
			}
		}

		public static void findUnitNameAddin(string input, ref string first, ref string second, ref string separatorX)
		{
			// The pattern splits a type name such as "900 mm x 1200 mm" into the text after the
			// first number ("first"), the x or X separator, and the trailing text after the second
			// number ("second"). When several matches occur, the last one wins. With no match, all
			// three outputs keep their incoming values.
			string pattern = @"(\d+)(?<first>(.*)(\s*))((?<separator>[xX]))(\s*)(\d+)(?<second>(.*)(\s*)(\w*))";
			string inputString = input;
			Regex regex = new Regex(pattern);
			MatchCollection matches = regex.Matches(inputString);
			foreach (Match m in matches)
			{
				first = m.Groups["first"].Value;
				second = m.Groups["second"].Value;
				separatorX = m.Groups["separator"].Value;
			}
		}

		private int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo)
		{
			if (hostingBehaviour == 0)
			{
				FamilyInstance fi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
				if (!fi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
				{
					fi.flipFacing();
				}
				FixFamilyInstanceHandOrientation(fi, insertInfo);

				XYZ p0 = insertInfo.InsertionPoint;
				XYZ p1 = p0 + XYZ.BasisZ;
				Autodesk.Revit.DB.Line axis = doc.Application.Create.NewLineBound(p0, p1);

				ElementTransformUtilities.RotateElement(doc, fi.Id, axis, insertInfo.Rotation, true);
				return fi.Id.IntegerValue;
			}
			else
			{
				FamilyInstance fi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

				LocationPoint locationPoint = fi.Location as LocationPoint;
				if (locationPoint != null)
				{
					locationPoint.Point = (insertInfo.InsertionPoint);
				}

				if (!fi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
				{
					fi.flipFacing();
				}
				FixFamilyInstanceHandOrientation(fi, insertInfo);
				return fi.Id.IntegerValue;
			}

		}

		private int NewFamilyInstance(Document doc, int hostingBehaviour, FamilySymbol newType, Element element, ElementInsertionInfo insertInfo, ElementId realAssId)
		{
			if (hostingBehaviour == 0)
			{
				FamilyInstance fi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, element.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
				if (!fi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
				{
					fi.flipFacing();
				}
				FixFamilyInstanceHandOrientation(fi, insertInfo);

				XYZ p0 = insertInfo.InsertionPoint;
				XYZ p1 = p0 + XYZ.BasisZ;
				Autodesk.Revit.DB.Line axis = doc.Application.Create.NewLineBound(p0, p1);

				ElementTransformUtilities.RotateElement(doc, fi.Id, axis, insertInfo.Rotation, true);
				SetAssemblyParameter(fi, realAssId);

				return fi.Id.IntegerValue;
			}
			else
			{
				FamilyInstance fi = doc.Create.NewFamilyInstance(insertInfo.InsertionPoint, newType, insertInfo.Host, insertInfo.Host.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

				LocationPoint locationPoint = fi.Location as LocationPoint;
				if (locationPoint != null)
				{
					locationPoint.Point = (insertInfo.InsertionPoint);
				}

				if (!fi.FacingOrientation.IsAlmostEqualTo(insertInfo.Direction))
				{
					fi.flipFacing();
				}
				FixFamilyInstanceHandOrientation(fi, insertInfo);
				SetAssemblyParameter(fi, realAssId);

				return fi.Id.IntegerValue;
			}

		}

		private void FixFamilyInstanceHandOrientation(FamilyInstance fi, ElementInsertionInfo insertInfo)
		{
			if (fi.CanFlipHand && insertInfo.HandOrientation != null)
			{
				if (!fi.HandOrientation.IsAlmostEqualTo(insertInfo.HandOrientation))
				{
					fi.flipHand();

				}
			}
		}

		private ElementInsertionInfo getElementInsertionInfo(Autodesk.Revit.DB.FamilyInstance curtainWall, string name)
		{
			ElementInsertionInfo eii = new ElementInsertionInfo();
			double width = 0;
			double height = 0;
			InsertBeam.Util.GetWidthAndHeight(curtainWall, ref width, ref height);
			GetWidthAndHeightAsProjectUnits(curtainWall, out width, out height, width, height, _commandData.Application.ActiveUIDocument.Document);
			LocationPoint lp = curtainWall.Location as LocationPoint;
			XYZ insertionPoint = lp.Point;
			eii.Id = curtainWall.Id;
			eii.Name = name;
			eii.Length = width;
			eii.Heigth = height;
			eii.Host = curtainWall.Host;
			eii.InsertionPoint = insertionPoint;
			eii.TempLinePoint1 = insertionPoint;
			XYZ normal = new XYZ(0, 0, 0);
			if (curtainWall.Host != null)
			{
				if (curtainWall.Host is Wall)
				{
					XYZ wallOrient = ((Wall)curtainWall.Host).Orientation;
					normal = new XYZ(insertionPoint.X, insertionPoint.Y, insertionPoint.Z);
					// The second point of the temporary line sits 10 feet along the wall's
					// orientation from the insertion point. On a roof host the point is moved 1
					// foot in +Y. With no host, the point stays at the origin.
					normal = normal + (wallOrient * 10);
				}
				else if (curtainWall.Host is RoofBase)
				{
					normal = new XYZ(insertionPoint.X, insertionPoint.Y + 1, insertionPoint.Z);
				}
			}
			eii.TempLinePoint2 = normal;
			if (curtainWall.Host is Wall)
			{
				Wall host = curtainWall.Host as Wall;
				eii.Direction = host.Orientation;
			}
			else
			{
				eii.Direction = curtainWall.FacingOrientation;
			}
			eii.Rotation = lp.Rotation;
			eii.Direction = curtainWall.FacingOrientation;
			eii.FacingFliped = curtainWall.FacingFlipped;
			eii.HandFliped = curtainWall.HandFlipped;
			eii.HandOrientation = curtainWall.HandOrientation;
			return eii;
		}

		private FamilySymbol FindFamilySymbolInFamily(Family family, ElementInsertionInfo info, Document doc)
		{
			return FindFamilySymbolInFamily(family, info.Length, info.Heigth, doc);
		}

		/// <summary>
		/// This is a fallback for families whose size lives on instances. It returns the first type
		/// that has any placed instance of the required size, and scans the whole document once per
		/// type.
		/// </summary>
		private static FamilySymbol FindFamilySymbolInFamilyUsingInstanceDimensions(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
		{
			FilteredElementCollector instanceCollector = new FilteredElementCollector(doc);
			double width = 0;
			double height = 0;
			foreach (FamilySymbol fs in assemblyFamily.Symbols)
			{
				// finding all instances which have the family symbol fs in the document doc
				FamilyInstanceFilter familyInstanceFilter = new FamilyInstanceFilter(doc, fs.Id);

				instanceCollector = new FilteredElementCollector(doc);
				ICollection<Element> instances = instanceCollector.WherePasses(familyInstanceFilter).ToElements();

				foreach (Element assemblySample in instances)
				{
					// get width and height of instance
					GetDimensions(assemblySample, ref width, ref height, doc);

					// a small difference is still a match
					if (Math.Abs(requiredWidth - width) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
					{
						return fs;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Type sizes are checked first. When no type matches, placed instances are checked, and
		/// null is returned when neither matches.
		/// </summary>
		public static FamilySymbol FindFamilySymbolInFamily(Family assemblyFamily, double requiredWidth, double requiredHeight, Document doc)
		{
			FamilySymbol returnFs = null;
			foreach (FamilySymbol fs in assemblyFamily.Symbols)
			{
				double length = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
				double height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fs, out length, out height, doc);

				if (Math.Abs(requiredWidth - length) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					returnFs = fs;
					break;
				}
			}
			if (returnFs != null)
			{
				return returnFs;
			}
			else
			{
				return FindFamilySymbolInFamilyUsingInstanceDimensions(assemblyFamily, requiredWidth, requiredHeight, doc);
			}
		}

		/// <summary>
		/// Among the same-size types, one that points at the given assembly or at no assembly is
		/// accepted. One that points at a different assembly is passed over.
		/// </summary>
		private static FamilySymbol FindFamilySymbolInFamilyHavingAssembly(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight, Document doc)
		{
			foreach (FamilySymbol fs in windowFamily.Symbols)
			{
				double length = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
				double height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fs, out length, out height, doc);
				if (Math.Abs(requiredWidth - length) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					ElementId id = GetAssemblyId(fs);
					if (id != assemblyId)
					{
						if (id == null)
						{
							return fs;
						}
						else
						{
							continue;
						}
					}
					else
					{
						return fs;
					}
				}
			}
			return null;
		}

		private FamilySymbol FindFamilySymbolInFamilyHavingAssemblyNew(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight)
		{
			Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
			FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;
			Family assemblyFamily = assemblyFs.Family;

			foreach (FamilySymbol fs in windowFamily.Symbols)
			{
				double length = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
				double height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fs, out length, out height, _commandData.Application.ActiveUIDocument.Document);
				if (Math.Abs(requiredWidth - length) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					ElementId id = GetAssemblyId(fs);
					if (id == null)
					{
						continue;
					}
					Element curAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					FamilySymbol curFs = (FamilySymbol)curAssemblyElement;
					Family curFamily = curFs.Family;
					if (curFamily.Id == assemblyFamily.Id)
					{
						double curAssemblyLength = (double)ElementInfoCS.GetParameterValue(curFs, BuiltInParameter.WINDOW_WIDTH);
						double curAssemblyHeight = (double)ElementInfoCS.GetParameterValue(curFs, BuiltInParameter.WINDOW_HEIGHT);
						GetWidthAndHeightAsProjectUnits(curFs, out curAssemblyLength, out curAssemblyHeight, _commandData.Application.ActiveUIDocument.Document);
						if (Math.Abs(requiredWidth - curAssemblyLength) <= 0.0001 && Math.Abs(requiredHeight - curAssemblyHeight) <= 0.0001)
						{
							return fs;
						}
						else
						{
							// An assembly type with zero width and height carries no size, so a
							// window type using it is accepted as well.
							if (Math.Abs(curAssemblyLength) <= 0.0001 && Math.Abs(curAssemblyHeight) <= 0.0001)
							{
								return fs;
							}
						}
					}
				}
			}
			return null;
		}

		private FamilySymbol FindFamilySymbolInFamilyHavingWxHAndAssemblyFamily(Family windowFamily, ElementId assemblyId, double requiredWidth, double requiredHeight)
		{
			Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
			FamilySymbol assemblyFs = (FamilySymbol)assemblyElement;
			Family assemblyFamily = assemblyFs.Family;

			foreach (FamilySymbol fs in windowFamily.Symbols)
			{
				double length = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
				double height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fs, out length, out height, _commandData.Application.ActiveUIDocument.Document);
				if (Math.Abs(requiredWidth - length) <= 0.0001 && Math.Abs(requiredHeight - height) <= 0.0001)
				{
					ElementId id = GetAssemblyId(fs);
					if (id == null)
					{
						continue;
					}
					Element curAssemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, id);
					FamilySymbol curFs = (FamilySymbol)curAssemblyElement;
					Family curFamily = curFs.Family;
					if (curFamily.Id == assemblyFamily.Id)
					{
						return fs;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Only the stored suffix matters here: a number starts the sequence at "1", an upper-case
		/// suffix at "A", and anything else at "a". The earliest symbol found in the family is
		/// overwritten.
		/// </summary>
		private static string GetLastSymbol(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
		{
			string firstSymble = StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);
			string s = ntn.Suffix;
			bool firstIsNumber = false;
			try
			{
				Convert.ToInt32(s);
				firstIsNumber = true;
			}
			catch (Exception ee)
			{
				DebugUtilities.WriteLine(ee);
			}
			if (firstIsNumber)
			{
				firstSymble = "1";
			}
			else
			{
				if (StringUtilities.IsUpper(s))
				{
					firstSymble = "A";
				}
				else
				{
					firstSymble = "a";
				}
			}
			return firstSymble;
		}

		private string FormatCustomName(NewTypeNaming ntn, FamilySymbol windowFamilysymbolF)
		{
			string firstSymble = StringUtilities.getEarliestSymbol(ntn.Separator, windowFamilysymbolF.Family);
			if (firstSymble == "")
			{
				string s = ntn.Suffix;
				bool firstIsNumber = false;
				try
				{
					Convert.ToInt32(s);
					firstIsNumber = true;
				}
				catch (Exception ee)
				{
					DebugUtilities.WriteLine(ee);
				}
				if (firstIsNumber)
				{
					firstSymble = "1";
				}
				else
				{
					if (StringUtilities.IsUpper(s))
					{
						firstSymble = "A";
					}
					else
					{
						firstSymble = "a";
					}
				}

			}
			while (!StringUtilities.isValidSymbol(ntn.Separator, firstSymble, windowFamilysymbolF.Family))
			{
				firstSymble = StringUtilities.getNextSymbolFromSymbol(firstSymble);
			}
			ntn.Suffix = firstSymble;
			return ntn.Name + ntn.Separator + firstSymble;
		}

		private static void GetWidthAndHeightAsProjectUnits(FamilySymbol fs, out double width, out double height, Document doc)
		{
			width = 0;
			height = 0;

			double lengthDouble = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
			double heightDouble = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);

			width = MyUnit.CovertFromAPI(doc, Autodesk.Revit.DB.UnitType.UT_Length, lengthDouble);
			height = MyUnit.CovertFromAPI(doc, Autodesk.Revit.DB.UnitType.UT_Length, heightDouble);
			double rWidth = Math.Round(width, 2);
			double rHeight = Math.Round(height, 2);

			DisplayUnitType uts = doc.ProjectUnit.get_FormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).Units;
			if (uts == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(rWidth);
				height = Math.Floor(rHeight);
			}
			else
			{
				width = rWidth;
				height = rHeight;
			}
		}

		private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, Document doc)
		{
			double lengthDouble = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_WIDTH);
			double heightDouble = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_HEIGHT);

			width = MyUnit.CovertFromAPI(doc, Autodesk.Revit.DB.UnitType.UT_Length, lengthDouble);
			height = MyUnit.CovertFromAPI(doc, Autodesk.Revit.DB.UnitType.UT_Length, heightDouble);
			double rWidth = Math.Round(width, 2);
			double rHeight = Math.Round(height, 2);

			DisplayUnitType uts = doc.ProjectUnit.get_FormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).Units;
			if (uts == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(rWidth);
				height = Math.Floor(rHeight);
			}
			else
			{
				width = rWidth;
				height = rHeight;
			}
		}

		private static void GetWidthAndHeightAsProjectUnits(Element el, out double width, out double height, double width0, double height0, Document doc)
		{
			width = 0;
			height = 0;

			double lengthDouble = width0;
			double heightDouble = height0;

			width = MyUnit.CovertFromAPI(doc, Autodesk.Revit.DB.UnitType.UT_Length, lengthDouble);
			height = MyUnit.CovertFromAPI(doc, Autodesk.Revit.DB.UnitType.UT_Length, heightDouble);
			double rWidth = Math.Round(width, 2);
			double rHeight = Math.Round(height, 2);

			DisplayUnitType uts = doc.ProjectUnit.get_FormatOptions(Autodesk.Revit.DB.UnitType.UT_Length).Units;
			if (uts == DisplayUnitType.DUT_MILLIMETERS)
			{
				width = Math.Floor(rWidth);
				height = Math.Floor(rHeight);
			}
			else
			{
				width = rWidth;
				height = rHeight;
			}
		}

		public static void getWithoutEmptyDecimals(double number1, double number2, ref string stringNumber1, ref string stringNumber2)
		{
			string s1 = number1.ToString();
			string s2 = number2.ToString();
			int length1 = s1.LastIndexOf(",");
			int length2 = s2.LastIndexOf(",");
			int length3 = s1.LastIndexOf(".");
			int length4 = s2.LastIndexOf(".");
			stringNumber1 = s1;
			stringNumber2 = s2;
			// A comma in both numbers is treated as a decimal comma and cuts both strings.
			// Otherwise each string is cut at its own last point, so "1200.5" becomes "1200" and
			// "1200" is left as it is.
			if (length1 != -1 && length2 != -1)
			{
				stringNumber1 = stringNumber1.Substring(0, length1);
				stringNumber2 = stringNumber2.Substring(0, length2);
				return;
			}
			if (length3 != -1)
			{
				stringNumber1 = stringNumber1.Substring(0, length3);
			}
			if (length4 != -1)
			{
				stringNumber2 = stringNumber2.Substring(0, length4);
			}
		}

		/// <summary>
		/// Duplicates the assembly type, names it from the window's size (with " n" added if the
		/// name is taken), and sizes it to the window. The sizes are written before the window is
		/// pointed at the new type.
		/// </summary>
		public static void CreateNewAssembly(Element windowElement, Element assemblyElement, Document doc)
		{
			FamilySymbol assemblyFs1 = (FamilySymbol)assemblyElement;
			Family assemblyFamily = assemblyFs1.Family;

			double length = 0;
			double height = 0;
			string nameLength = "0.0";
			string nameHeight = "0.0";
			GetDimensions(windowElement, ref length, ref height, doc);
			GetNameDimensions(windowElement, ref nameLength, ref nameHeight);

			string name = FormatName(assemblyFs1, nameLength, nameHeight);

			FamilySymbol sillAssembly1 = null;
			if (FamilySymbolUtilities.IsFamilyTypeNameValid(name, assemblyFamily))
			{
				sillAssembly1 = (FamilySymbol)assemblyFs1.Duplicate(name);
			}
			else
			{
				int increment = 1;
				string name1 = name;
				name1 = name1 + " " + increment.ToString();
				while (!FamilySymbolUtilities.IsFamilyTypeNameValid(name1, assemblyFamily))
				{
					name1 = name;
					increment++;
					name1 = name1 + " " + increment.ToString();
				}
				sillAssembly1 = (FamilySymbol)assemblyFs1.Duplicate(name1);
			}

			SubTransaction st = new Autodesk.Revit.DB.SubTransaction(doc);
			st.Start();
			// GetDimensions returns rounded project units, so the values are converted back to
			// internal units before they are written.
			length = MyUnit.CovertToAPI(length, doc, Autodesk.Revit.DB.UnitType.UT_Length);
			height = MyUnit.CovertToAPI(height, doc, Autodesk.Revit.DB.UnitType.UT_Length);
			ElementInfoCS.SetParameterValue(sillAssembly1, BuiltInParameter.WINDOW_WIDTH, length);
			ElementInfoCS.SetParameterValue(sillAssembly1, BuiltInParameter.WINDOW_HEIGHT, height);
			st.Commit();

			st.Start();
			SetAssemblyParameter(windowElement, sillAssembly1.Id);
			st.Commit();
		}

		private static void SetAssemblyParameter(Element windowElement, ElementId assemblyId)
		{
			if (windowElement is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)windowElement;
				// The assembly is written on both the instance and its type, so GetAssemblyId sees
				// the same id from both and does not return null.
				ElementInfoCS.SetParameterValue(fi, WindowsAssemblyName.AssemblyParameterName, assemblyId);
				ElementInfoCS.SetParameterValue(fi.Symbol, WindowsAssemblyName.AssemblyParameterName, assemblyId);
			}
			else if (windowElement is FamilySymbol)
			{
				FamilySymbol fs = (FamilySymbol)windowElement;
				ElementInfoCS.SetParameterValue(fs, WindowsAssemblyName.AssemblyParameterName, assemblyId);
			}
		}

		public static void GetNameDimensions(Element element, ref string stringWidth, ref string stringHeight)
		{
			FamilySymbol elementFS = null;
			if (element is FamilySymbol)
			{
				elementFS = (FamilySymbol)element;
			}
			if (element is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)element;
				elementFS = fi.Symbol;
			}

			if (elementFS != null)
			{
				string nameLength = element.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
				string nameHeigth = element.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();

				string nameLength2 = elementFS.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
				string nameHeigth2 = elementFS.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
				// A zero width on the element means the size is held by the type, so the type's
				// displayed values are used.
				if (element.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble() == 0)
				{
					stringWidth = nameLength2;
					stringHeight = nameHeigth2;
				}
				else
				{
					stringWidth = nameLength;
					stringHeight = nameHeigth;
				}
			}
			else
			{
				stringWidth = element.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
				stringHeight = element.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
			}
		}

		private static string FormatName(FamilySymbol assemblyFS, string nameLength, string nameHeigth)
		{
			string firstUnit = string.Empty;
			string secondUnit = string.Empty;
			string separator = string.Empty;
			findUnitNameAddin(assemblyFS.Name, ref firstUnit, ref secondUnit, ref separator);
			if (separator == "")
			{
				separator = "x";
			}
			int length1 = nameLength.Length;
			int length2 = nameHeigth.Length;
			try
			{
				int lengthPointIndex = nameLength.LastIndexOf('.');
				int heightPointIndex = nameHeigth.LastIndexOf('.');
				int lengthCommaIndex = nameLength.LastIndexOf(',');
				int heightCommaIndex = nameHeigth.LastIndexOf(',');
				// The cut position comes from the point when the width has one and otherwise from
				// the comma. A missing mark for a value means its full length is kept, so "900"
				// stays "900".
				if (lengthPointIndex == -1)
				{
					length1 = lengthCommaIndex;
					length2 = heightCommaIndex;
				}
				else
				{
					length1 = lengthPointIndex;
					length2 = heightPointIndex;
				}
				if (length1 == -1)
				{
					length1 = nameLength.Length;
				}
				if (length2 == -1)
				{
					length2 = nameHeigth.Length;
				}
			}
			catch
			{

			}
			string nameSyylable = string.Empty;
			if (firstUnit.Length > 0)
			{
				firstUnit = firstUnit.Replace(" ", "");
				if (firstUnit == "")
				{
					firstUnit = " ";
				}
			}
			// A unit text made only of spaces is collapsed to a single space, which is then placed
			// on both sides of the separator, giving "900 x 1200". Non-blank unit text is written
			// once before the separator, giving "900mmx1200mm".
			if (firstUnit == " ")
			{
				nameSyylable = nameLength.Substring(0, length1) + firstUnit + separator + firstUnit + nameHeigth.Substring(0, length2) + secondUnit;
			}
			else
			{
				nameSyylable = nameLength.Substring(0, length1) + firstUnit + separator + nameHeigth.Substring(0, length2) + secondUnit;
			}
			return nameSyylable;
		}

		public static void CreateFromExistingAssembly(FamilyInstance windowElement, FamilySymbol newAssemblyType, Document doc)
		{
			SubTransaction st = new Autodesk.Revit.DB.SubTransaction(doc);
			st.Start();
			SetAssemblyParameter(windowElement, newAssemblyType.Id);
			st.Commit();
		}


		public static void CreateFromExistingAssembly(FamilySymbol windowElement, FamilySymbol newAssemblyType, Document doc)
		{
			SubTransaction st = new Autodesk.Revit.DB.SubTransaction(doc);
			st.Start();
			SetAssemblyParameter(windowElement, newAssemblyType.Id);
			st.Commit();
		}



		public void replaceAssemblyCall(Object sender, EventArgs e)
		{
			if (keepOldDimensions)
			{
				replaceWindowAssemblyCall();
			}
			else
			{
				replaceWindowAssemblyNewDimensionCall();
			}
		}

		private void replaceWindowAssemblyNewDimensionCall()
		{
			if (_selectedAssemblyId != null)
			{
				Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);

				FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;
				Document doc = _commandData.Application.ActiveUIDocument.Document;

				NewTypeNaming ntn = null;

				if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}


				if (ntn != null)
				{
					if (ntn.Name == TypeNamingXML.DefaultString)
					{
						ntn = null;
					}
				}

				double wFromAssembly = 0;
				double hFromAssembly = 0;
				GetFamilySymbolsWidthAndHeight(assemblySymbol, ref wFromAssembly, ref hFromAssembly, doc);

				foreach (int windid in _selectedElementsIds)
				{
					// Windows already matching the assembly's size only get re-pointed at the
					// chosen assembly type.
					if (IsWindowAndAssemblyEqual(new ElementId(windid), _selectedAssemblyId, doc))
					{
						Element e1 = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windid);
						FamilyInstance fInst = (FamilyInstance)e1;

						Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction.Start();
						}
						catch
						{
						}

						SetAssemblyParameter(fInst, assemblySymbol.Id);

						try
						{
							transaction.Commit();
						}
						catch
						{
						}

						continue;
					}

					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windid);


					FamilySymbol fs = null;
					if (e is FamilySymbol)
					{
						fs = (FamilySymbol)e;
					}
					else if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						fs = fi.Symbol;
					}

					string lattestSymbol = "";
					if (ntn != null)
					{
						lattestSymbol = GetLastSymbol(ntn, fs);
					}

					// This looks for a type of the window's family at the assembly's size that
					// uses the chosen assembly or none at all. If there is none, one is
					// duplicated, named and sized.
					FamilySymbol existingFs = FindFamilySymbolInFamilyHavingAssembly(fs.Family, _selectedAssemblyId, wFromAssembly, hFromAssembly, doc);
					if (existingFs == null)
					{
						string nameSyylable1 = "";
						if (ntn != null)
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, lattestSymbol, fs.Family))
							{
								lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
							}
							nameSyylable1 = ntn.Name + ntn.Separator + lattestSymbol;
							lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
						}
						else
						{
							nameSyylable1 = FormatDefaultName(assemblySymbol, assemblyElement, fs.Family, doc);
						}

						Transaction transaction2 = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction2.Start();
						}
						catch
						{
						}

						existingFs = (FamilySymbol)fs.Duplicate(nameSyylable1);

						double length1 = MyUnit.CovertToAPI(wFromAssembly, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
						double height1 = MyUnit.CovertToAPI(hFromAssembly, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_WIDTH, length1);

						SetAssemblyParameter(existingFs, _selectedAssemblyId);

						try
						{
							e.ChangeTypeId(existingFs.Id);

							SetAssemblyParameter(e, _selectedAssemblyId);
						}
						catch (Exception ee)
						{
							DebugUtilities.WriteLine(ee);
						}

						try
						{
							transaction2.Commit();
						}
						catch
						{
						}
					}
					else
					{
						Transaction transaction2 = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction2.Start();
						}
						catch
						{
						}

						try
						{
							e.ChangeTypeId(existingFs.Id);

							SetAssemblyParameter(existingFs, _selectedAssemblyId);
						}
						catch (Exception ee)
						{
							DebugUtilities.WriteLine(ee);
						}

						try
						{
							transaction2.Commit();
						}
						catch
						{
						}
					}
				}
			}
			else
			{
				FixSelectedWindowsAssemblys();
			}
		}

		private void replaceWindowByAssemblyDimension(ElementId _selectedAssemblyId)
		{
			if (_selectedAssemblyId != null)
			{
				Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);

				FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;
				Document doc = _commandData.Application.ActiveUIDocument.Document;

				NewTypeNaming ntn = null;

				if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}


				if (ntn != null)
				{
					if (ntn.Name == TypeNamingXML.DefaultString)
					{
						ntn = null;
					}
				}

				double wFromAssembly = 0;
				double hFromAssembly = 0;
				GetFamilySymbolsWidthAndHeight(assemblySymbol, ref wFromAssembly, ref hFromAssembly, doc);

				List<int> idsList = new List<int>();

				foreach (int windid in _selectedElementsIds)
				{
					if (IsWindowAndAssemblyEqual(new ElementId(windid), _selectedAssemblyId, doc))
					{
						Element e1 = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windid);
						FamilyInstance fInst = (FamilyInstance)e1;

						Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction.Start();
						}
						catch
						{
						}

						SetAssemblyParameter(fInst, assemblySymbol.Id);

						try
						{
							transaction.Commit();
						}
						catch
						{
						}

						continue;
					}

					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, windid);


					FamilySymbol fs = null;
					if (e is FamilySymbol)
					{
						fs = (FamilySymbol)e;
					}
					else if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						fs = fi.Symbol;
					}

					string lattestSymbol = "";
					if (ntn != null)
					{
						lattestSymbol = GetLastSymbol(ntn, fs);
					}

					FamilySymbol existingFs = FindFamilySymbolInFamilyHavingAssembly(fs.Family, _selectedAssemblyId, wFromAssembly, hFromAssembly, doc);
					if (existingFs == null)
					{
						string nameSyylable1 = "";
						if (ntn != null)
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, lattestSymbol, fs.Family))
							{
								lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
							}
							nameSyylable1 = ntn.Name + ntn.Separator + lattestSymbol;
							lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
						}
						else
						{
							nameSyylable1 = FormatDefaultName(assemblySymbol, assemblyElement, fs.Family, doc);
						}

						Transaction transaction2 = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction2.Start();
						}
						catch
						{
						}

						existingFs = (FamilySymbol)fs.Duplicate(nameSyylable1);

						double length1 = MyUnit.CovertToAPI(wFromAssembly, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
						double height1 = MyUnit.CovertToAPI(hFromAssembly, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_WIDTH, length1);

						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_WIDTH, length1);

						SetAssemblyParameter(existingFs, _selectedAssemblyId);

						SetAssemblyParameter(e, _selectedAssemblyId);

						// This replaces the instance through ReplaceWindows, so the window is
						// deleted and a new one is placed. The id returned belongs to the new
						// instance.
						idsList.Add(ReplaceWindows(new ElementId(windid), existingFs, _selectedAssemblyId));

						try
						{
							transaction2.Commit();
						}
						catch
						{
						}
					}
					else
					{
						Transaction transaction2 = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction2.Start();
						}
						catch
						{
						}

						SetAssemblyParameter(existingFs, _selectedAssemblyId);

						idsList.Add(ReplaceWindows(new ElementId(windid), existingFs, _selectedAssemblyId));

						try
						{
							transaction2.Commit();
						}
						catch
						{
						}
					}
				}
				// The new instances are checked once more, so any whose assembly still differs in
				// size gets a fitted assembly.
				FixSelectedWindowsAssemblys(idsList);
			}
		}

		public static void replaceWindowByAssemblyDimensionOne(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
		{
			if (_selectedAssemblyId != null)
			{
				Element assemblyElement = ElementInfoCS.GetElement(doc, _selectedAssemblyId);

				FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;

				NewTypeNaming ntn = null;
				if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}

				if (ntn != null)
				{
					if (ntn.Name == TypeNamingXML.DefaultString)
					{
						ntn = null;
					}
				}

				double wFromAssembly = 0;
				double hFromAssembly = 0;
				GetFamilySymbolsWidthAndHeight(assemblySymbol, ref wFromAssembly, ref hFromAssembly, doc);

				if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
				{
					Element e1 = ElementInfoCS.GetElement(doc, selectedWindowId);
					FamilyInstance fInst = (FamilyInstance)e1;

					Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "name");
					try
					{
						transaction.Start();
					}
					catch
					{
					}

					SetAssemblyParameter(fInst, assemblySymbol.Id);

					try
					{
						transaction.Commit();
					}
					catch
					{
					}
				}
				else
				{
					Element e = ElementInfoCS.GetElement(doc, selectedWindowId);


					FamilySymbol fs = null;
					if (e is FamilySymbol)
					{
						fs = (FamilySymbol)e;
					}
					else if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						fs = fi.Symbol;
					}

					string lattestSymbol = "";
					if (ntn != null)
					{
						lattestSymbol = GetLastSymbol(ntn, fs);
					}

					FamilySymbol existingFs = FindFamilySymbolInFamilyHavingAssembly(fs.Family, _selectedAssemblyId, wFromAssembly, hFromAssembly, doc);
					if (existingFs == null)
					{
						string nameSyylable1 = "";
						if (ntn != null)
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, lattestSymbol, fs.Family))
							{
								lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
							}
							nameSyylable1 = ntn.Name + ntn.Separator + lattestSymbol;
							lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
						}
						else
						{
							nameSyylable1 = FormatDefaultName(assemblySymbol, assemblyElement, fs.Family, doc);
						}

						Transaction transaction2 = new Autodesk.Revit.DB.Transaction(doc, "name");
						try
						{
							transaction2.Start();
						}
						catch
						{
						}

						existingFs = (FamilySymbol)fs.Duplicate(nameSyylable1);

						double length1 = MyUnit.CovertToAPI(wFromAssembly, doc, Autodesk.Revit.DB.UnitType.UT_Length);
						double height1 = MyUnit.CovertToAPI(hFromAssembly, doc, Autodesk.Revit.DB.UnitType.UT_Length);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_WIDTH, length1);

						// also set window parameter
						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_WIDTH, length1);

						SetAssemblyParameter(existingFs, _selectedAssemblyId);
						SetAssemblyParameter(e, _selectedAssemblyId);

						try
						{
							e.ChangeTypeId(existingFs.Id);
							SetAssemblyParameter(e, _selectedAssemblyId);
						}
						catch (Exception)
						{
						}

						try
						{
							transaction2.Commit();
						}
						catch
						{
						}
					}
					else
					{
						Transaction transaction2 = new Autodesk.Revit.DB.Transaction(doc, "name");
						try
						{
							transaction2.Start();
						}
						catch
						{
						}

						try
						{
							e.ChangeTypeId(existingFs.Id);
							SetAssemblyParameter(existingFs, _selectedAssemblyId);
						}
						catch (Exception ee)
						{
							DebugUtilities.WriteLine(ee);
						}

						try
						{
							transaction2.Commit();
						}
						catch
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// This version only opens subtransactions, so it must be called while a transaction is
		/// already open.
		/// </summary>
		public static void replaceWindowByAssemblyDimensionOneNoTransaction(ElementId _selectedAssemblyId, int selectedWindowId, Document doc)
		{
			if (_selectedAssemblyId != null)
			{
				Element assemblyElement = ElementInfoCS.GetElement(doc, _selectedAssemblyId);

				FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;

				NewTypeNaming ntn = null;
				if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}

				if (ntn != null)
				{
					if (ntn.Name == TypeNamingXML.DefaultString)
					{
						ntn = null;
					}
				}

				double wFromAssembly = 0;
				double hFromAssembly = 0;
				GetFamilySymbolsWidthAndHeight(assemblySymbol, ref wFromAssembly, ref hFromAssembly, doc);

				if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
				{
					Element e1 = ElementInfoCS.GetElement(doc, selectedWindowId);
					FamilyInstance fInst = (FamilyInstance)e1;

					SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(doc);
					subTransaction.Start();

					SetAssemblyParameter(fInst, assemblySymbol.Id);

					subTransaction.Commit();
				}
				else
				{
					Element e = ElementInfoCS.GetElement(doc, selectedWindowId);


					FamilySymbol fs = null;
					if (e is FamilySymbol)
					{
						fs = (FamilySymbol)e;
					}
					else if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						fs = fi.Symbol;
					}

					string lattestSymbol = "";
					if (ntn != null)
					{
						lattestSymbol = GetLastSymbol(ntn, fs);
					}

					FamilySymbol existingFs = FindFamilySymbolInFamilyHavingAssembly(fs.Family, _selectedAssemblyId, wFromAssembly, hFromAssembly, doc);
					if (existingFs == null)
					{
						string nameSyylable1 = "";
						if (ntn != null)
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, lattestSymbol, fs.Family))
							{
								lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
							}
							nameSyylable1 = ntn.Name + ntn.Separator + lattestSymbol;
							lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
						}
						else
						{
							nameSyylable1 = FormatDefaultName(assemblySymbol, assemblyElement, fs.Family, doc);
						}

						SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(doc);
						subTransaction.Start();

						existingFs = (FamilySymbol)fs.Duplicate(nameSyylable1);

						double length1 = MyUnit.CovertToAPI(wFromAssembly, doc, Autodesk.Revit.DB.UnitType.UT_Length);
						double height1 = MyUnit.CovertToAPI(hFromAssembly, doc, Autodesk.Revit.DB.UnitType.UT_Length);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_WIDTH, length1);

						// set window paramaters
						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_WIDTH, length1);

						SetAssemblyParameter(existingFs, _selectedAssemblyId);
						SetAssemblyParameter(e, _selectedAssemblyId);

						try
						{
							e.ChangeTypeId(existingFs.Id);
							SetAssemblyParameter(e, _selectedAssemblyId);

						}
						catch (Exception ee)
						{
							DebugUtilities.WriteLine(ee);
						}

						subTransaction.Commit();
					}
					else
					{
						SubTransaction subTransaction = new Autodesk.Revit.DB.SubTransaction(doc);
						subTransaction.Start();

						try
						{
							e.ChangeTypeId(existingFs.Id);
							SetAssemblyParameter(existingFs, _selectedAssemblyId);

						}
						catch (Exception ee)
						{
							DebugUtilities.WriteLine(ee);
						}

						subTransaction.Commit();
					}
				}
			}
		}

		/// <summary>
		/// Runs with no transaction of its own, so the caller must already have one open.
		/// </summary>
		private void replaceWindowByAssemblyDimensionOneNoTrans(ElementId _selectedAssemblyId, int selectedWindowId)
		{
			if (_selectedAssemblyId != null)
			{
				Element assemblyElement = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, _selectedAssemblyId);

				FamilySymbol assemblySymbol = (FamilySymbol)assemblyElement;
				Document doc = _commandData.Application.ActiveUIDocument.Document;
				NewTypeNaming ntn = null;
				if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.WindowsTypeNamingFile);
				}
				else if (assemblyElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
				{
					ntn = (NewTypeNaming)ApplicationData.DeserializeXml(typeof(NewTypeNaming), TypeNamingXML.DoorsTypeNamingFile);
				}

				if (ntn != null)
				{
					if (ntn.Name == TypeNamingXML.DefaultString)
					{
						ntn = null;
					}
				}

				double wFromAssembly = 0;
				double hFromAssembly = 0;
				GetFamilySymbolsWidthAndHeight(assemblySymbol, ref wFromAssembly, ref hFromAssembly, doc);

				List<int> idsList = new List<int>();

				if (IsWindowAndAssemblyEqual(new ElementId(selectedWindowId), _selectedAssemblyId, doc))
				{
					Element e1 = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, selectedWindowId);
					FamilyInstance fInst = (FamilyInstance)e1;

					SetAssemblyParameter(fInst, assemblySymbol.Id);


				}
				else
				{
					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, selectedWindowId);


					FamilySymbol fs = null;
					if (e is FamilySymbol)
					{
						fs = (FamilySymbol)e;
					}
					else if (e is FamilyInstance)
					{
						FamilyInstance fi = (FamilyInstance)e;
						fs = fi.Symbol;
					}

					string lattestSymbol = "";
					if (ntn != null)
					{
						lattestSymbol = GetLastSymbol(ntn, fs);
					}

					FamilySymbol existingFs = FindFamilySymbolInFamilyHavingAssembly(fs.Family, _selectedAssemblyId, wFromAssembly, hFromAssembly, doc);
					if (existingFs == null)
					{
						string nameSyylable1 = "";
						if (ntn != null)
						{
							while (!StringUtilities.isValidSymbol(ntn.Separator, lattestSymbol, fs.Family))
							{
								lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
							}
							nameSyylable1 = ntn.Name + ntn.Separator + lattestSymbol;
							lattestSymbol = StringUtilities.getNextSymbolFromSymbol(lattestSymbol);
						}
						else
						{
							nameSyylable1 = FormatDefaultName(assemblySymbol, assemblyElement, fs.Family, doc);
						}

						existingFs = (FamilySymbol)fs.Duplicate(nameSyylable1);

						double length1 = MyUnit.CovertToAPI(wFromAssembly, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
						double height1 = MyUnit.CovertToAPI(hFromAssembly, _commandData.Application.ActiveUIDocument.Document, Autodesk.Revit.DB.UnitType.UT_Length);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(existingFs, BuiltInParameter.WINDOW_WIDTH, length1);

						//also set window parameter

						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_HEIGHT, height1);
						ElementInfoCS.SetParameterValue(e, BuiltInParameter.WINDOW_WIDTH, length1);

						SetAssemblyParameter(existingFs, _selectedAssemblyId);

						SetAssemblyParameter(e, _selectedAssemblyId);

						idsList.Add(ReplaceWindows(new ElementId(selectedWindowId), existingFs, _selectedAssemblyId));


					}
					else
					{
						SetAssemblyParameter(existingFs, _selectedAssemblyId);

						idsList.Add(ReplaceWindows(new ElementId(selectedWindowId), existingFs, _selectedAssemblyId));
					}
				}
				FixSelectedWindowsAssemblys(idsList);
			}
		}

		private int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			Element window = ElementInfoCS.GetElement(doc, elementId);

			FamilyInstance windowFamilyInstance = null;

			if (window is FamilyInstance)
			{
				windowFamilyInstance = (FamilyInstance)window;
			}


			ElementInsertionInfo info = getElementInsertionInfo(windowFamilyInstance, "test");

			SubTransaction st = new Autodesk.Revit.DB.SubTransaction(doc);
			st.Start();
			ModelLine tempLine = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);
			// The old instance is deleted after the new one is placed on its level, inside the
			// same subtransaction. If the placement fails, the whole swap rolls back.
			ElementInfoCS.DeleteElement(doc, tempLine);
			int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
			int newWindowId = this.NewFamilyInstance(doc, hostingBehaviour, newWindowType, window, info);
			ElementInfoCS.DeleteElement(doc, info.Id);
			st.Commit();
			return newWindowId;
		}

		private int ReplaceWindows(ElementId elementId, FamilySymbol newWindowType, ElementId realAssId)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			Element window = ElementInfoCS.GetElement(doc, elementId);

			FamilyInstance windowFamilyInstance = null;

			if (window is FamilyInstance)
			{
				windowFamilyInstance = (FamilyInstance)window;
			}


			ElementInsertionInfo info = getElementInsertionInfo(windowFamilyInstance, "test");
			// The facing of the old instance is captured before it is deleted, so the new instance
			// faces the same way.
			info.Direction = windowFamilyInstance.FacingOrientation;

			SubTransaction st = new Autodesk.Revit.DB.SubTransaction(doc);
			st.Start();
			ModelLine tempLine = MyGeometry.DrawLine(doc, info.TempLinePoint1, info.TempLinePoint2);
			ElementInfoCS.DeleteElement(doc, tempLine);
			int hostingBehaviour = (int)ElementInfoCS.GetParameterValue(newWindowType.Family, BuiltInParameter.FAMILY_HOSTING_BEHAVIOR);
			int newWindowId = this.NewFamilyInstance(doc, hostingBehaviour, newWindowType, window, info, realAssId);
			ElementInfoCS.DeleteElement(doc, info.Id);
			st.Commit();
			return newWindowId;
		}

		public void assemblySelected(Object sender, EventArgs e)
		{
			ListView lv = (ListView)sender;
			if (lv.SelectedItems.Count == 1)
			{
				_selectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
			}
		}

		private void replaceWindowAssemblyCall()
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;
			if (_selectedAssemblyId != null)
			{
				Element assemblyElement = _commandData.Application.ActiveUIDocument.Document.get_Element(_selectedAssemblyId);

				FamilySymbol symbol = (FamilySymbol)assemblyElement;
				foreach (int windid in _selectedElementsIds)
				{
					ElementId eId = new ElementId(windid);
					Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
					FamilyInstance fi = (FamilyInstance)e;
					FamilySymbol fs = fi.Symbol;
					if (IsWindowAndAssemblyEqual(fs.Id, _selectedAssemblyId, doc) == false)
					{
						// When the assembly's size is locked, the window is pointed at it
						// unchanged. Otherwise a same-family assembly type at the window's size is
						// reused, or one is created.
						bool widthHeightlocked = IsWidthAndHeightReadOnlyNoMessageBox(_selectedAssemblyId, doc);
						if (widthHeightlocked)
						{
							Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
							try
							{
								transaction.Start();
							}
							catch
							{
							}
							CreateFromExistingAssembly(fi, symbol, doc);
							try
							{
								transaction.Commit();
							}
							catch
							{
							}
						}
						else
						{
							double width = 0;
							double height = 0;
							GetDimensions(e, ref width, ref height, doc);
							FamilySymbol newType = FindFamilySymbolInFamily(symbol.Family, width, height, doc);
							Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
							try
							{
								transaction.Start();
							}
							catch
							{
							}
							if (newType == null)
							{
								CreateNewAssembly(e, assemblyElement, doc);
							}
							else
							{
								CreateFromExistingAssembly(fi, newType, doc);
							}
							try
							{
								transaction.Commit();
							}
							catch
							{
							}
						}
					}
					else
					{
						Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction.Start();
						}
						catch
						{
						}
						CreateFromExistingAssembly(fi, symbol, doc);
						try
						{
							transaction.Commit();
						}
						catch
						{
						}
					}
				}
			}
			else
			{
				FixSelectedWindowsAssemblys();
			}
		}

		private bool IsWidthAndHeightReadOnly(ElementId assemblyId)
		{
			Element el = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);

			FamilySymbol sillFs = null;
			if (el is FamilyInstance)
			{
				FamilyInstance fi2 = (FamilyInstance)el;
				sillFs = fi2.Symbol;
			}
			else
			{
				sillFs = (FamilySymbol)el;
			}

			Parameter wParam = sillFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
			Parameter hParam = sillFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
			// Returns true only when the user confirms the warning, which the OK-only box always
			// does once it is shown.
			if (wParam.IsReadOnly || hParam.IsReadOnly)
			{
				String messageAssemblyLockedWidthHeight = Ac.Mui.Localization.GetString("messageAssemblyLockedWidthHeight");
				String messageBoxCaptionAssemblyLockedWidthHeight = Ac.Mui.Localization.GetString("messageBoxCaptionAssemblyLockedWidthHeight");
				DialogResult dialogResult = MessageBox.Show(messageAssemblyLockedWidthHeight,
				messageBoxCaptionAssemblyLockedWidthHeight,
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button1);
				if (dialogResult == DialogResult.OK)
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsWidthAndHeightReadOnlyNoMessageBox(ElementId assemblyId, Document doc)
		{
			Element el = ElementInfoCS.GetElement(doc, assemblyId);

			FamilySymbol sillFs = null;
			if (el is FamilyInstance)
			{
				FamilyInstance fi2 = (FamilyInstance)el;
				sillFs = fi2.Symbol;
			}
			else
			{
				sillFs = (FamilySymbol)el;
			}

			Parameter wParam = sillFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
			Parameter hParam = sillFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);
			if (wParam.IsReadOnly || hParam.IsReadOnly)
			{
				return true;
			}

			return false;
		}

		private void FixSelectedWindowAssembly(List<int> id)
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in id)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);
				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;


					if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
					{
						double width = 0;
						double height = 0;
						GetDimensions(e, ref width, ref height, doc);
						FamilySymbol sillFs = FindFamilySymbolInFamily(assemblyFs.Family, width, height, doc);
						Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
						try
						{
							transaction.Start();
						}
						catch
						{
						}
						if (sillFs == null)
						{
							CreateNewAssembly(e, sillE, doc);
						}
						else
						{
							CreateFromExistingAssembly(fi, sillFs, doc);
						}
						try
						{
							transaction.Commit();
						}
						catch
						{
						}
					}
				}
			}
		}

		private void FixSelectedWindowsAssemblys()
		{
			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in _selectedElementsIds)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);
				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;

					if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyId, doc) == false)
					{
						if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
						{
							double width = 0;
							double height = 0;
							GetDimensions(e, ref width, ref height, doc);
							FamilySymbol sillFs = FindFamilySymbolInFamily(assemblyFs.Family, width, height, doc);
							Transaction transaction = new Autodesk.Revit.DB.Transaction(_commandData.Application.ActiveUIDocument.Document, "name");
							try
							{
								transaction.Start();
							}
							catch
							{
							}
							if (sillFs == null)
							{
								CreateNewAssembly(e, sillE, doc);
							}
							else
							{
								CreateFromExistingAssembly(fi, sillFs, doc);
							}
							try
							{
								transaction.Commit();
							}
							catch
							{
							}
							
						}
					}
				}
			}
		}

		public void ResizeWindowByAssembly(List<int> selectedWindowsIds)
		{
			this._selectedElementsIds = selectedWindowsIds;

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in selectedWindowsIds)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);
				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(doc, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;


					if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
					{
						replaceWindowByAssemblyDimensionOne(((FamilySymbol)sillE).Id, windid, doc);
					}
				}
			}
		}

		public void ResizeWindowByAssemblyOne(List<int> selectedWindowsIds)
		{
			this._selectedElementsIds = selectedWindowsIds;

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in selectedWindowsIds)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);
				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(doc, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;


					if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
					{
						replaceWindowByAssemblyDimensionOneNoTrans(((FamilySymbol)sillE).Id, windid);
					}
				}
			}
		}

		public void ResizeAssemblyByWindow(List<int> selectedWindowsIds)
		{
			this._selectedElementsIds = selectedWindowsIds;

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in selectedWindowsIds)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);

				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(doc, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;


					if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
					{
						bool widthHeightlocked = IsWidthAndHeightReadOnlyNoMessageBox(assemblyFs.Id, doc);
						if (widthHeightlocked == false)
						{
							double width = 0;
							double height = 0;
							GetDimensions(e, ref width, ref height, doc);
							FamilySymbol sillFs = FindFamilySymbolInFamily(assemblyFs.Family, width, height, doc);
							Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "name");
							try
							{
								transaction.Start();
							}
							catch
							{
							}
							if (sillFs == null)
							{
								CreateNewAssembly(e, sillE, doc);
							}
							else
							{
								CreateFromExistingAssembly(fi, sillFs, doc);
							}
							try
							{
								transaction.Commit();
							}
							catch
							{
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stops at the first window whose assembly size is locked and returns false. It also
		/// returns true as soon as one window already matches, so the windows after it are not
		/// checked. It opens no transaction, so the caller must have one open.
		/// </summary>
		public bool ResizeAssemblyByWindowOne(List<int> selectedWindowsIds)
		{
			this._selectedElementsIds = selectedWindowsIds;

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in selectedWindowsIds)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);

				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(doc, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;


					if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
					{
						bool widthHeightlocked = IsWidthAndHeightReadOnlyNoMessageBox(assemblyFs.Id, doc);
						if (widthHeightlocked == false)
						{
							double width = 0;
							double height = 0;
							GetDimensions(e, ref width, ref height, doc);
							FamilySymbol sillFs = FindFamilySymbolInFamily(assemblyFs.Family, width, height, doc);

							if (sillFs == null)
							{
								CreateNewAssembly(e, sillE, doc);
							}
							else
							{
								CreateFromExistingAssembly(fi, sillFs, doc);
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return true;
					}
				}
			}
			return true;
		}

		public void FixSelectedWindowsAssemblys(List<int> selectedWindowsIds)
		{
			this._selectedElementsIds = selectedWindowsIds;

			Document doc = _commandData.Application.ActiveUIDocument.Document;

			foreach (int windid in selectedWindowsIds)
			{
				ElementId eId = new ElementId(windid);
				Element e = ElementInfoCS.GetElement(_commandData.Application.ActiveUIDocument.Document, eId);
				FamilyInstance fi = (FamilyInstance)e;
				FamilySymbol fs = fi.Symbol;

				ElementId assemblyId = GetAssemblyId(fi);
				if (assemblyId != null)
				{
					Element sillE = ElementInfoCS.GetElement(doc, assemblyId);
					FamilySymbol assemblyFs = (FamilySymbol)sillE;

					if (IsWindowAndAssemblyEqual(eId, assemblyFs.Id, doc) == false)
					{
						if (IsWidthAndHeightReadOnlyNoMessageBox(assemblyFs.Id, doc) == false)
						{
							double width = 0;
							double height = 0;
							GetDimensions(e, ref width, ref height, doc);
							FamilySymbol sillFs = FindFamilySymbolInFamily(assemblyFs.Family, width, height, doc);
							Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "name");
							try
							{
								transaction.Start();
							}
							catch
							{
							}
							if (sillFs == null)
							{
								CreateNewAssembly(e, sillE, doc);
							}
							else
							{
								CreateFromExistingAssembly(fi, sillFs, doc);
							}

							try
							{
								transaction.Commit();
							}
							catch
							{
							}
						}
						else
						{
							// When the assembly's size is locked, the window is resized to its
							// assembly instead.
							replaceWindowByAssemblyDimensionOne(assemblyFs.Id, windid, doc);
						}
					}
				}
			}
		}

		public void SelectedAssemblyChanged(object sender, EventArgs e)
		{
			ListView lv = (ListView)sender;
			if (lv.SelectedItems.Count == 1)
			{
				_selectedAssemblyId = (ElementId)lv.SelectedItems[0].Tag;
			}
		}

		public static bool IsWindowAndAssemblyEqual(ElementId windowId, ElementId assemblyId, Document doc)
		{
			Element e = ElementInfoCS.GetElement(doc, windowId);
			Element assemblyElement = ElementInfoCS.GetElement(doc, assemblyId);
			double widthW = 0;
			double heightW = 0;
			double widthA = 0;
			double heightA = 0;
			GetDimensions(e, ref widthW, ref heightW, doc);
			GetDimensions(assemblyElement, ref widthA, ref heightA, doc);
			// An assembly type whose width or height is 0.1 or less in project units counts as
			// matching any window, so assemblies without a real size are never resized or
			// replaced.
			if (widthA <= 0.1 || heightA <= 0.1)
			{
				return true;
			}
			// Sizes within 0.0001 project units of each other count as equal. Both sides have
			// already been rounded by GetWidthAndHeightAsProjectUnits, so this tolerance only
			// absorbs floating-point noise.
			if (Math.Abs(widthW - widthA) <= 0.0001 && Math.Abs(heightW - heightA) <= 0.0001)
			{
				return true;
			}
			return false;
		}

		private string FormatDefaultName(FamilySymbol elementFs, Element el, Document doc)
		{
			string nameCustom = string.Empty;
			string separator = string.Empty;
			string separatorX = string.Empty;
			double nameL = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
			double nameH = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
			GetDimensions(el, ref nameL, ref nameH, doc);

			string nameLength = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
			string nameHeigth = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
			GetNameDimensions(el, ref nameLength, ref nameHeigth);

			getWithoutEmptyDecimals(nameL, nameH, ref nameLength, ref nameHeigth);

			findUnitNameAddin(elementFs.Name, ref nameCustom, ref separator, ref separatorX);
			string nameSyylable = string.Empty;
			if (separatorX == "")
			{
				separatorX = "x";
			}
			if (nameCustom.Length > 0)
			{
				nameCustom = nameCustom.Replace(" ", "");
				if (nameCustom == "")
				{
					nameCustom = " ";
				}
			}
			if (nameCustom == " ")
			{
				nameSyylable = nameLength + nameCustom + separatorX + nameCustom + nameHeigth + separator;
			}
			else
			{
				nameSyylable = nameLength + nameCustom + separatorX + nameHeigth + separator;
			}

			if (!FamilySymbolUtilities.IsFamilyTypeNameValid(nameSyylable, elementFs.Family))
			{
				int increment = 1;
				string name = nameSyylable;
				name = name + " " + increment.ToString();
				while (!FamilySymbolUtilities.IsFamilyTypeNameValid(name, elementFs.Family))
				{
					name = nameSyylable;
					increment++;
					name = name + " " + increment.ToString();
				}
				nameSyylable = name;

			}
			return nameSyylable;
		}

		public static string FormatDefaultName(FamilySymbol elementFs, Element el, Family windowFamily, Document doc)
		{
			string nameCustom = string.Empty;
			string separator = string.Empty;
			string separatorX = string.Empty;
			double nameL = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
			double nameH = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
			GetDimensions(el, ref nameL, ref nameH, doc);

			string nameLength = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsValueString();
			string nameHeigth = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsValueString();
			GetNameDimensions(el, ref nameLength, ref nameHeigth);

			getWithoutEmptyDecimals(nameL, nameH, ref nameLength, ref nameHeigth);

			findUnitNameAddin(elementFs.Name, ref nameCustom, ref separator, ref separatorX);
			string nameSyylable = string.Empty;
			if (separatorX == "")
			{
				separatorX = "x";
			}
			if (nameCustom.Length > 0)
			{
				nameCustom = nameCustom.Replace(" ", "");
				if (nameCustom == "")
				{
					nameCustom = " ";
				}
			}
			if (nameCustom == " ")
			{
				nameSyylable = nameLength + nameCustom + separatorX + nameCustom + nameHeigth + separator;
			}
			else
			{
				nameSyylable = nameLength + nameCustom + separatorX + nameHeigth + separator;
			}


			// A name taken in the target family gets " 1", " 2" and so on until it is free there.
			if (!FamilySymbolUtilities.IsFamilyTypeNameValid(nameSyylable, windowFamily))
			{
				int increment = 1;
				string name = nameSyylable;
				name = name + " " + increment.ToString();
				while (!FamilySymbolUtilities.IsFamilyTypeNameValid(name, windowFamily))
				{
					name = nameSyylable;
					increment++;
					name = name + " " + increment.ToString();
				}
				nameSyylable = name;

			}
			return nameSyylable;
		}

		public static void GetFamilySymbolsWidthAndHeight(FamilySymbol elementFs, ref double returnWidth, ref double returnHeight, Document doc)
		{
			returnWidth = elementFs.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
			returnHeight = elementFs.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();

			GetWidthAndHeightAsProjectUnits(elementFs, out returnWidth, out returnHeight, doc);
		}

		/// <summary>
		/// Returns width and height in rounded project units. A failure while reading an instance
		/// yields 0 and 0. Other element kinds leave the ref values unchanged.
		/// </summary>
		public static void GetDimensions(Element el, ref double Width, ref double Height, Document doc)
		{
			if (el is FamilyInstance)
			{
				FamilyInstance fi = (FamilyInstance)el;
				FamilySymbol fs = fi.Symbol;
				try
				{
					double lengthDouble = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_WIDTH);
					double heightDouble = (double)ElementInfoCS.GetParameterValue(el, BuiltInParameter.WINDOW_HEIGHT);
					GetWidthAndHeightAsProjectUnits(el, out lengthDouble, out heightDouble, doc);

					double lengthDouble2 = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
					double heightDouble2 = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
					GetWidthAndHeightAsProjectUnits(fs, out lengthDouble2, out heightDouble2, doc);

					// Instance-level width and height of zero mean the family keeps its size on
					// the type, so the type's size is used instead. If only one of the two is
					// zero, the instance values are still taken.
					if (lengthDouble == 0 && heightDouble == 0)
					{
						Width = lengthDouble2;
						Height = heightDouble2;
					}
					else
					{
						Width = lengthDouble;
						Height = heightDouble;
					}
				}
				catch (Exception ee)
				{
					DebugUtilities.WriteLine(ee);
					Width = 0;
					Height = 0;
				}
			}

			else if (el is FamilySymbol)
			{
				FamilySymbol fs = (FamilySymbol)el;

				Width = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_WIDTH);
				Height = (double)ElementInfoCS.GetParameterValue(fs, BuiltInParameter.WINDOW_HEIGHT);
				GetWidthAndHeightAsProjectUnits(fs, out Width, out Height, doc);

			}
		}

		private double GetWallThickness(Wall wall)
		{
			WallType wallType = wall.WallType;
			Parameter widthParam = wallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
			// The wall type's width in internal units, used as the offset for the temporary line's
			// second point.
			return widthParam.AsDouble();
		}
	}

}
