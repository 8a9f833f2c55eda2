/*
 * Replaces IFC family instances of a chosen MEP category with native Revit pipes or ducts.
 * InsertMepCurves asks whether to delete the sources. It then processes the preselection in one
 * transaction, or, with nothing selected, lets the user pick elements one at a time, each in its
 * own transaction. For each element, IfcGeometry supplies insert data. InsertMepCurve then
 * dispatches on category to InsertPipe or InsertDuct, which pick the first type whose name-derived
 * shape matches, create the curve between two points, and call ChangeParameters to size it and set
 * its level. After each commit, CheckTransaction validates the project's size units.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Ac.Gui.Forms;
using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC.Resources.ML;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System.Windows.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.IFC
{

    /// <summary>
    /// Этот класс вставляет трубы и воздуховоды на место элементов IFC
    /// </summary>
    public class IfcInsertElements
    {
        #region Поля
        /// <summary>
        /// Both fields are captured at construction; _document stays the document that was active
        /// then, even if another becomes active later.
        /// </summary>
        private ExternalCommandData _commandData;
        private Document _document;
        #endregion

        #region ctor

        public IfcInsertElements(ExternalCommandData commandData)
        {
            _commandData = commandData;
            _document = commandData.Application.ActiveUIDocument.Document;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Вставляет трубу или воздуховод по данным вставки
        /// </summary>
        /// <param name="insertElementData"></param>
        /// <returns></returns>
        public bool InsertMepCurve(InsertElementData insertElementData)
        {
            try
            {
                bool result = false;
                // Only pipe and duct categories are handled; any other category leaves result
                // false without showing a message.
                switch (insertElementData.Category)
                {
                    case BuiltInCategory.OST_PipeCurves:
                        result = InsertPipe(insertElementData);
                        break;
                    case BuiltInCategory.OST_DuctCurves:
                        result = InsertDuct(insertElementData);
                        break;
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" InsertMepCurve(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Вставляет Pipe в проект
        /// </summary>
        /// <param name="insertElementData"></param>
        /// <returns></returns>
        private bool InsertPipe(InsertElementData insertElementData)
        {
            try
            {
                // The type is chosen by shape alone: the first PipeType whose name maps to the
                // requested shape. With no match, the user is told and nothing is created.
                PipeType pipeType = GetPipeType(insertElementData.Shape);
                if (pipeType == null)
                {
                    MessageBoxUtilities.ShowMessage1(ml.GetString(Ifc.message001), MessageBoxIcon.Hand);
                    return false;
                }
                PointsPair lp = insertElementData.LocationPoints;
                // Creates the pipe along the segment from Point0 to Point1; this needs an open
                // transaction, which InsertMepCurves starts before calling in.
                Pipe el = this._document.Create.NewPipe(lp.Point0, lp.Point1, pipeType);
                if (el == null)
                {
                    MessageBoxUtilities.ShowMessage1(ml.GetString(Ifc.message002), MessageBoxIcon.Hand);
                    return false;
                }
                // Returns true once the pipe exists, even if sizing or level assignment fails,
                // because ChangeParameters logs and swallows its own exceptions.
                MEPCurve instance = el;
                this.ChangeParameters(ref instance, insertElementData);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" InsertPipe(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Метод получения типа PipeType по передаваемой форме
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        private PipeType GetPipeType(Shape shape)
        {
            try
            {
                // Types are scanned in collector order and the first match wins, so when several
                // type names map to the same shape, that order decides.
                List<Element> types = FilteredElementCollectorUtilities.GetElementTypesOfClass(_document, typeof(PipeType));
                PipeType result = null;
                foreach (Element element in types)
                {
                    PipeType type = element as PipeType;
                    if (type != null)
                    { 
                        if (this.GetMEPCurveTypeShape(type) == shape)
                        {
                            result = type;
                            break;
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPipeType(Shape shape)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Вставляет Duct в проект 
        /// </summary>
        /// <param name="insertElementData"></param>
        /// <returns></returns>
        private bool InsertDuct(InsertElementData insertElementData)
        {
            try
            {
                // Follows the same scheme as InsertPipe: a missing type or a null result from
                // NewDuct shows a message and returns false; otherwise the duct is sized and given
                // a level.
                DuctType typeOfDuct = this.GetDuctType(insertElementData.Shape);
                if (typeOfDuct == null)
                {
                    MessageBoxUtilities.ShowMessage1(ml.GetString(Ifc.message003), MessageBoxIcon.Hand);
                    return false;
                }
                PointsPair lp = insertElementData.LocationPoints;
                Duct el = this._document.Create.NewDuct(lp.Point0, lp.Point1, typeOfDuct);
                if (el == null)
                {
                    MessageBoxUtilities.ShowMessage1(ml.GetString(Ifc.message004), MessageBoxIcon.Hand);
                    return false;
                }
                MEPCurve instance = el;
                this.ChangeParameters(ref instance, insertElementData);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" InsertDuct(InsertElementData insertElementData)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Устанавливает параметры труб и воздуховодов
        /// </summary>
        /// <param name="mepCurve"></param>
        /// <param name="insertElementData"></param>
        /// <param name="refresh"></param>
        private void ChangeParameters(ref MEPCurve mepCurve, InsertElementData insertElementData, bool refresh = false)
        {
            try
            {
                // With refresh true, the document is regenerated before sizing, after sizing and
                // after the level change, so later geometry reads see updated values. The default
                // false skips all three.
                if (refresh)
                    DocumentManager.RegenerateWithRefreshActiveView(_document);

                // Rectangular sections take width from Dimention0 (the horizontal side of the
                // section) and height from Dimention1 (the vertical side); round sections write
                // Dimention0 to both the duct and the pipe diameter parameter, since the curve may
                // be either kind. Oval and Undefined shapes keep the type's default size.
                switch (insertElementData.Shape)
                {
                    case Shape.Rectangular:
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_WIDTH_PARAM, insertElementData.Dimention0);
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, insertElementData.Dimention1);
                        break;
                    case Shape.Round:
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, insertElementData.Dimention0);
                        ElementInfoCS.SetParameterValue(mepCurve, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, insertElementData.Dimention0);
                        break;
                }

                if (refresh)
                    DocumentManager.RegenerateWithRefreshActiveView(_document);

                Curve c = MyGeometry.GetLocationCurveCurve(mepCurve);
                XYZ p = MyGeometry.GetEndPoint(c, 0);
                // The reference level follows the elevation of end 0 of the location curve. It is
                // written only when the found level's name differs from the current one, so an
                // unchanged level causes no write.
                Level level = LevelUtil.GetLevelByElevation(p.Z, true, _document, true);
                if (level.Name != mepCurve.ReferenceLevel.Name)
                    mepCurve.ReferenceLevel = level;
                if (refresh)
                    DocumentManager.RegenerateWithRefreshActiveView(_document);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ChangeParameters(ref MEPCurve duct, InsertElementData insertElementData)  ", ex);
            }
        }
        /// <summary>
        /// Duct counterpart of GetPipeType: returns the first DuctType whose name-derived shape
        /// equals shape, or null when none matches or the lookup throws.
        /// </summary>
        private DuctType GetDuctType(Shape shape)
        {
            try
            {
                List<Element> types = FilteredElementCollectorUtilities.GetElementTypesOfClass(_document, typeof(DuctType));
                DuctType result = null;
                foreach (Element element in types)
                {
                    DuctType type = element as DuctType;

                    if (type != null)
                    {
                        
                        if (this.GetMEPCurveTypeShape(type) == shape)
                        {
                            result = type;
                            break;
                        }
                        
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDuctType(Shape shape)  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Проверяет соответствует ли тип элемента для уточнения его формы. В проекте проверяется имя типа.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private Shape GetMEPCurveTypeShape(MEPCurveType type)
        {
            try
            {
                Shape shape = Shape.Undefined;
                // Shape comes only from the type name, compared exactly with the parsed name lists
                // in the order rectangular, round, oval, then pipe types. The first list
                // containing the name decides, so a name listed twice keeps its earlier shape.
                string typeName = ElementInfoCS.GetParameterValueString(type, BuiltInParameter.SYMBOL_NAME_PARAM);
                foreach (string item in StringUtilities.GetParsedStringData(IfcShapeNames.RectangularDuct))
                    if (item == typeName)
                    {
                        shape = Shape.Rectangular;
                        return shape;
                    }
                foreach (string item in StringUtilities.GetParsedStringData(IfcShapeNames.RoundDuct))
                    if (item == typeName)
                    {
                        shape = Shape.Round;
                        return shape;
                    }
                foreach (string item in StringUtilities.GetParsedStringData(IfcShapeNames.OvalDuct))
                    if (item == typeName)
                    {
                        shape = Shape.Oval;
                        return shape;
                    }

                // A name in the PipeTypes list counts as Round, so such a pipe type is found when
                // the insert data asks for Round. A name in none of the lists stays Undefined and
                // matches only a request for Undefined.
                foreach (string item in StringUtilities.GetParsedStringData(IfcShapeNames.PipeTypes))
                    if (item == typeName)
                    {
                        shape = Shape.Round;
                        break;
                    }
                return shape;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMEPCurveTypeShape(MEPCurveType type)  ", ex);
            }
            return Shape.Undefined;
        }

        #endregion

        #region WorkMethods
        public Result InsertMepCurves(BuiltInCategory category, string transactionName)
        {
            try
            {
                bool deleteSelectedElements = false;
                // Cancel aborts before anything is selected. Yes means each source element is
                // deleted right after its curve is inserted; No keeps it.
                DialogResult res = MessageBoxUtilities.ShowTextYesNoCancel(ml.GetString(Ifc.messageDeleteElements));

                if (res == DialogResult.Cancel)
                    return Result.Cancelled;

                if (res == DialogResult.Yes)
                    deleteSelectedElements = true;

                // Only preselected FamilyInstance elements of the category are taken; an empty
                // list switches to interactive picking below.
                List<Element> elements = ElementInfoCS.GetElementsSelected(_commandData, category, typeof(FamilyInstance));

                if (elements.Count == 0)
                    while (true)
                    {
                        // In pick mode each picked element gets its own transaction, so earlier
                        // picks stay committed when a later one fails or is cancelled.
                        Transaction tr = InitTransaction(transactionName);
                        try
                        {
                            IfcFilter selectionFilter = new IfcFilter(new BuiltInCategory[] { category }, false);
                            //Выбираем элемент в Revit
                            Element pickElement = SelectionUtils.PromptUserToSelectInModel(_commandData,
                                ObjectType.Element,
                                selectionFilter,
                                Localization.GetString("globalCaptionSelectElement"),
                                true);

                            // Picking nothing ends the loop; this is the only exit from pick mode
                            // that reports Succeeded.
                            if (pickElement == null)
                            {
                                tr.RollBack();
                                return Result.Succeeded;
                            }

                            // A picked element that is not a FamilyInstance rolls back its
                            // transaction, and the loop prompts again.
                            FamilyInstance fi = pickElement as FamilyInstance;
                            if (fi == null)
                            {
                                tr.RollBack();
                                continue;
                            }

                            if (!this.InsertMepCurve(deleteSelectedElements, fi, category))
                            {
                                tr.RollBack();
                                return Result.Cancelled;
                            }

                            // The commit comes before CheckTransaction, so a failed unit check
                            // returns Cancelled with this insertion already in the model.
                            tr.Commit();

                            if (!CheckTransaction(ref tr))
                                return Result.Cancelled;
                        }
                        catch
                        {
                            // Any exception rolls back only the current pick, and the loop prompts
                            // again.
                            tr.RollBack();
                        }
                    }

                // In batch mode, all preselected elements share one transaction, so a single
                // failed insertion or a user cancellation undoes them all.
                ProgressUtilities.Show(Localization.GetString("globalCaptionProceedingData"));

                int cnt = elements.Count;

                // k counts every processed element, skipped ones included, for the progress text,
                // while successfulInsert counts only insertions. With 10 selected elements of
                // which 3 already hold a curve, the text reaches 10 / 10 and the final message
                // reports 7.
                int k = 0;
                Progress.ProgressInit(cnt);
                Progress.ShowCancelButton();

                Transaction transaction = InitTransaction(transactionName);
                try
                {
                    //Количество успешных вставок
                    int successfulInsert = 0;

                    foreach (Element el in elements)
                        try
                        {
                            k++;
                            Progress.ProgressNext();
                            Progress.SetComment(k.ToString() + "  /  " + cnt.ToString());
                            // Elements that IfcGeometry reports as already containing an MEP curve
                            // of this category are skipped and not counted as successes.
                            if (IfcGeometry.ContainsMepCurve(el as FamilyInstance, category))
                                continue;
                            // A false result rolls back the whole batch. An exception thrown for
                            // this element is instead swallowed by the inner catch, and the loop
                            // moves to the next element.
                            bool insertResult = this.InsertMepCurve(deleteSelectedElements, el, category);
                            if (!insertResult)
                            {
                                transaction.RollBack();
                                return Result.Cancelled;
                            }
                            successfulInsert++;
                            // Cancellation is polled only after a successful insertion; skipped
                            // elements and swallowed exceptions do not reach this check.
                            if (Progress.WasTerminatedByUser)
                            {
                                transaction.RollBack();
                                return Result.Cancelled;
                            }
                        }
                        catch
                        {
                        }

                    Progress.ProgressMargue();

                    // The batch commits once, after the loop, and CheckTransaction then validates
                    // units as in pick mode.
                    transaction.Commit();

                    if (!CheckTransaction(ref transaction))
                        return Result.Cancelled;

                    // The category's display label and the success count fill the summary message.
                    string nameCategory = Utilities.Utilities.GetLabelFor(_document, category);

                    MessageBoxUtilities.ShowMessage1(
                        Localization.GetString("messageElementsOfCategoryProceeded",
                        successfulInsert.ToString(), nameCategory),
                        MessageBoxIcon.Information);

                    return Result.Succeeded;
                }
                catch
                {
                    // A failure anywhere in batch mode attempts a rollback and falls through to
                    // return Cancelled.
                    try
                    {
                        transaction.RollBack();
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" InsertMepCurves(BuiltInCategory category)  ", ex, this);
            }
            return Result.Cancelled;
        }
        private Transaction InitTransaction(string transactionName)
        {
            try
            {
                // Each transaction gets the IFC failures preprocessor and clears failures after
                // rollback. It is returned already started, or null if setup throws.
                Transaction tr = new Transaction(_document, transactionName);
                FailureHandlingOptions failOpt = tr.GetFailureHandlingOptions();
                failOpt.SetFailuresPreprocessor(new IfcInsertElementsFailuresPreprocessor());
                failOpt.SetClearAfterRollback(true);
                tr.SetFailureHandlingOptions(failOpt);
                tr.Start();
                return tr;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Проверяет параметры документа и транзакции возвращает false в случае ошибки.
        /// </summary>
        /// <param name="tr"></param>
        /// <returns></returns>
        private bool CheckTransaction(ref Transaction tr)
        {
            try
            {
                // Checks run only for a committed transaction; any other status returns true
                // without checking.
                if (tr.GetStatus() == TransactionStatus.Committed)
                {
                    ProjectUnit unit = _document.ProjectUnit;

                    FormatOptions formatOptionsSize = null;
                    FormatOptions formatOptionsThick = null;
                    try
                    {
                        // Both the size and the section-dimension format options must be readable;
                        // if either lookup throws or gives null, the user is warned and false is
                        // returned.
                        formatOptionsSize = unit.get_FormatOptions(UnitType.UT_Size);
                        formatOptionsThick = unit.get_FormatOptions(UnitType.UT_SectionDimension);
                    }
                    catch
                    { }
                    if (formatOptionsSize == null || formatOptionsThick == null)
                    {
                        MessageBoxUtilities.ShowMessage1(ml.GetString(Ifc.messageWrongSize), MessageBoxIcon.Hand);
                        return false;
                    }

                    string textMessage = string.Empty;

                    // Metric projects need millimetres for both; imperial ones accept decimal or
                    // fractional inches. Each mismatch appends its own message, so two wrong units
                    // produce both texts after the message009 header. Any other unit system
                    // passes.
                    switch (_document.DisplayUnitSystem)
                    {
                        case DisplayUnit.METRIC:
                            if (formatOptionsSize.Units != DisplayUnitType.DUT_MILLIMETERS)
                                textMessage += ml.GetString(Ifc.message005);

                            if (formatOptionsThick.Units != DisplayUnitType.DUT_MILLIMETERS)
                                textMessage += ml.GetString(Ifc.message006);

                            break;

                        case DisplayUnit.IMPERIAL:
                            if (formatOptionsSize.Units != DisplayUnitType.DUT_DECIMAL_INCHES &&
                                formatOptionsSize.Units != DisplayUnitType.DUT_FRACTIONAL_INCHES)
                                textMessage += ml.GetString(Ifc.message007);

                            if (formatOptionsThick.Units != DisplayUnitType.DUT_DECIMAL_INCHES &&
                                formatOptionsThick.Units != DisplayUnitType.DUT_FRACTIONAL_INCHES)
                                textMessage += ml.GetString(Ifc.message008);

                            break;
                    }
                    if (!string.IsNullOrEmpty(textMessage))
                    {
                        textMessage = ml.GetString(Ifc.message009) + textMessage;
                        MessageBoxUtilities.ShowMessage1(textMessage, MessageBoxIcon.Hand);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" aaaa  ", ex);
            }
            return false;
        }

        private bool InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)
        {
            try
            {
                bool result = false;
                // Insert data is built from the source element. Without data or location points
                // the method returns false with no message, which in batch mode rolls back
                // everything.
                InsertElementData insertData = IfcGeometry.GetInsertElementData(el, category, true);
                if (insertData == null || insertData.LocationPoints == null)
                    return result;

                result = this.InsertMepCurve(insertData);
                if (result && deleteSelectedElements)
                {
                    // The source element is deleted only after a successful insertion, and only
                    // when the user answered Yes.
                    ElementInfoCS.DeleteElement(el);
                }
                return result;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" InsertMepCurve(bool deleteSelectedElements, Element el, BuiltInCategory category)  ", ex);
            }
            return false;
        }
        #endregion WorkMethods



        #region Параметры формы Ifc настройки

        public Result Configure(string transactionName)
        {
            // Uses the stored rule parameter set, or a default built for this document when none
            // is stored yet.
            RuleParameterSet set = ConstantsIfc.ParameterSet;
            if (set == null)
                set = ConstantsIfc.InitDefault(_document);
            FormRuleParameters form = new FormRuleParameters(set, transactionName, false, _document);
            form.ShowDialog();
            // Only an OK result replaces the stored set; the method returns Cancelled either way.
            if (form.DialogResult == DialogResult.OK)
                ConstantsIfc.ParameterSet = form.ParameterSet;
            return Result.Cancelled;
        }
        #endregion Параметры формы Ifc
    }
}
