/*
 * Counts the sprinklers and plumbing fixtures below each node of a system tree, writes the counts
 * to the nodes, and marks nodes as design points for a fire-fighting layout.
 * CreateSharedParameters adds the needed yes/no, integer and text parameters to the pipe-fitting
 * category and reports the result in a message box. The CollectAdditionalData methods fill
 * PipeFixtureInformation.SK on every node, reset pipe fittings to NotDefined and pass a dictionary
 * of counts to SystemManager. SetDesignPoints and SetDesignPointsForTreeWithInvisiblePoints read
 * those stored counts, so one of the collect methods has to run before them. The invisible-point
 * variant also reads the rules in DesignPointRulesSetDT. The root tree, the setElements list and a
 * private id list of already marked fittings are shared state across calls on one instance.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;

using Autodesk.Revit.DB;

using Ac.Mui;
using PelreLia.Revit.BID.ExtentionsLC;
using PelreLia.Revit.BID.ExtentionsLC.Common;

using System.Data;
using Ac.Gui.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.CompleteSystemElementsWalker
{
    public class AdditionalDataManager
    {
        /// <summary>
        /// Static, so every instance reads the same value. SetDesignPoints starts a search below a
        /// fitting or invisible point only when its count is above this value, and CheckLeaves
        /// treats counts at or above it as still large.
        /// </summary>
        public static int FireRatingMaxValue = 18;
        public static int FireRatingMaxValueOneSided = 16;

        public static int SideSprinklerSK = 2;

        /// <summary>
        /// Passed by ref to SystemManager, so those calls can replace the tree that GetSystemRoot
        /// returns.
        /// </summary>
        private SystemTreeElement _root;
        /// <summary>
        /// When null, CreateSharedParameters does nothing. CheckLeaves also reads the document from
        /// it to name the pipe-fitting category in its message.
        /// </summary>
        private Autodesk.Revit.UI.ExternalCommandData _commandata;

        /// <summary>
        ///  Дата таблица содержащая правила идентификации исполнений. 
        /// </summary>
        public DataTable DesignPointRulesSetDT
        {
            // GetRuleRowForCountedJunctions reads the JunctionType, SprinklerCount and
            // MaxSprinklerCount columns of its rows. If the table is unset, the rule lookup ends
            // in its catch and no rule-based design point is chosen.
            get; set;

        }

        public SystemTreeElement GetSystemRoot
        {
            get
            {
                return _root;
            }
        }

        /// <summary>
        /// Replaced by a new list on each public SetDesignPoints call. CheckLeaves appends each
        /// pipe fitting whose design-point parameter it writes and that was not recorded before.
        /// </summary>
        public List<Autodesk.Revit.DB.Element> setElements = new List<Autodesk.Revit.DB.Element>();


        /// <summary>
        /// Хранит список id удаляемых элементов (исполнений).
        /// </summary>
        List<ElementId> setPointElements = new List<ElementId>();

        /// <summary>
        /// Per-instance limit used only by the invisible-point path. It is separate from the static
        /// FireRatingMaxValue, so changing one does not change the other.
        /// </summary>
        public int MaxSprinklerCount = 18;


        public AdditionalDataManager(SystemTreeElement root, Autodesk.Revit.UI.ExternalCommandData commandata)
        {
            _root = root;
            _commandata = commandata;
        }

        /// <summary>
        /// The parameters are defined only for pipe fittings. With onlyDesignPoint false, it
        /// defines integer, text and integer parameters plus the sprinkler count in the General
        /// group, and adds the yes/no design-point parameter unless doNotCreateDesignPoint is set.
        /// With onlyDesignPoint true, it defines only the design-point parameter, placed in the
        /// Fire Protection group. Any exception is swallowed, so failures do not show.
        /// </summary>
        public void CreateSharedParameters(bool onlyDesignPoint = false, bool doNotCreateDesignPoint = false)
        {
            if (_commandata != null)
            {
                try
                {
                    Autodesk.Revit.DB.Categories categories = _commandata.Application.ActiveUIDocument.Document.Settings.Categories;
                    Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition> newParameterSetForCategorie
                        = new Dictionary<string, PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition>();

                    // The category set holds only pipe fittings, and every definition below shares
                    // it.
                    CategorySet catSet = new CategorySet();
                    catSet.Insert(categories.get_Item(BuiltInCategory.OST_PipeFitting));

                    if (!onlyDesignPoint)
                    {
                        newParameterSetForCategorie[SystemGlobalParameters.ParameterName_NPF] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition
                            (SystemGlobalParameters.ParameterName_NPF, ParameterType.Integer, catSet, BuiltInParameterGroup.PG_GENERAL, true, false);

                        newParameterSetForCategorie[SystemGlobalParameters.ParameterName_RangeConnectionType] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition
                            (SystemGlobalParameters.ParameterName_RangeConnectionType, ParameterType.Text, catSet, BuiltInParameterGroup.PG_GENERAL, true, false);

                        newParameterSetForCategorie[SystemGlobalParameters.ParameterName_RangeNumber] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition
                            (SystemGlobalParameters.ParameterName_RangeNumber, ParameterType.Integer, catSet, BuiltInParameterGroup.PG_GENERAL, true, false);

                        newParameterSetForCategorie[SystemGlobalParameters.ParameterName_RangeSprinklersCount] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition
                     (SystemGlobalParameters.ParameterName_RangeSprinklersCount, ParameterType.Integer, catSet, BuiltInParameterGroup.PG_GENERAL, true, false);
                        if (!doNotCreateDesignPoint)
                        {
                            newParameterSetForCategorie[SystemGlobalParameters.DesignPoint_ParameterName] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition
                                (SystemGlobalParameters.DesignPoint_ParameterName, ParameterType.YesNo, catSet, BuiltInParameterGroup.PG_GENERAL, true, false);
                        }
                    }
                    else
                    {
                        newParameterSetForCategorie[SystemGlobalParameters.DesignPoint_ParameterName] = new PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.Definition
                            (SystemGlobalParameters.DesignPoint_ParameterName, ParameterType.YesNo, catSet, BuiltInParameterGroup.PG_FIRE_PROTECTION, true, false);
                    }

                    // This call fills the static CreatedParameters and ExistingParameters strings
                    // that are read right after it, so the reads must follow it.
                    PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreateSharedParametersNew(_commandata.Application.ActiveUIDocument.Document, "DesignPointSharedParameters.txt",
                        ConfigAppDomain.GetComponentDisplayName(), newParameterSetForCategorie, false, true, false);


                    String createdParameters = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.CreatedParameters;
                    String existingParameters = PelreLia.Revit.BID.ExtentionsLC.Utilities.SharedParameters.ExistingParameters;

                    String messageAdvanced = string.Empty;

                    // An empty or null list becomes a dash line, so the formatted message still
                    // shows a value. In C#, null plus a string yields the string.
                    if (String.IsNullOrEmpty(existingParameters))
                    {
                        existingParameters = existingParameters + " - " + "\n";
                    }

                    // Existing parameters are reported only in full mode. In design-point-only
                    // mode the message lists at most the new parameters.
                    if (!onlyDesignPoint)
                    {
                        messageAdvanced = messageAdvanced + String.Format(Localization.GetString("messageSharedParametersExist"), existingParameters);
                        messageAdvanced = messageAdvanced + "\n";
                    }

                    if (String.IsNullOrEmpty(createdParameters) && !onlyDesignPoint)
                    {
                        createdParameters = createdParameters + " - " + "\n";
                    }

                    if (!onlyDesignPoint)
                    {
                        messageAdvanced = messageAdvanced + String.Format(Localization.GetString("messageSharedParametersCreatedNew"), createdParameters);
                    }
                    else
                    {
                        // In design-point-only mode, nothing is shown when no parameter was
                        // created. Clearing messageAdvanced skips the message box below.
                        if (!String.IsNullOrWhiteSpace(createdParameters))
                        {
                            messageAdvanced = messageAdvanced + String.Format(Localization.GetString("messageSharedParametersCreatedNew"), createdParameters);
                        }
                        else
                        {
                            messageAdvanced = String.Empty;
                        }
                    }
                    if (!String.IsNullOrEmpty(messageAdvanced))
                    {
                        bool messageShown = false;
                        // The progress window is hidden while the modal message is open. It is
                        // shown again only if it was visible before.
                        if (Ac.Gui.Forms.Progress.IsShown)
                        {
                            messageShown = true;
                            Ac.Gui.Forms.Progress.Hide();
                        }
                        MessageBox.Show(messageAdvanced, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        if (messageShown)
                        {
                            Ac.Gui.Forms.Progress.Show(false);
                        }
                    }

                    if (catSet != null)
                    {
                        catSet.Dispose();
                    }

                    if (categories != null)
                    {
                        categories.Dispose();
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The fixture dictionary must be built first, because the SystemManager calls receive it.
        /// If building it throws, they get null instead. Both calls take the root by ref, so the
        /// tree may be replaced.
        /// </summary>
        public void CollectAdditionalData()
        {
            Dictionary<string, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation = CalculateFixturesForSystemTreeElement();

            // Получить информацию о спецификации по элементам системы.
            SystemTreeSpecificElements systemTreeSpecificElements = new SystemTreeSpecificElements();
            SystemManager.CollectAdditionalInformation(ref _root,
                dictionaryOfElementsAndPipeFixtureInformation, ref systemTreeSpecificElements);

            // Построить строку с установленной схемой системы пожаротушения.
            SystemManager.CountRangeNumber(ref _root, true, dictionaryOfElementsAndPipeFixtureInformation);

        }

        /// <summary>
        /// Same collection as CollectAdditionalData, but it uses the invisible-point variant. Range
        /// numbering runs only when the root element is an MEPCurve that SystemManager.IsRangePipe
        /// does not classify as a range pipe.
        /// </summary>
        public void CollectAdditionalDataForSystemWithInvisiblePoints()
        {
            Dictionary<string, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation = CalculateFixturesForSystemTreeElement();

            // Получить информацию о спецификации по элементам системы.
            SystemTreeSpecificElements systemTreeSpecificElements = new SystemTreeSpecificElements();
            SystemManager.CollectAdditionalInformationForSystemWithInvisiblePoints(ref _root,
                dictionaryOfElementsAndPipeFixtureInformation, ref systemTreeSpecificElements);

            // Построить строку с установленной схемой системы пожаротушения.
            if (_root.Element != null && _root.Element is MEPCurve)
            {
                if (!SystemManager.IsRangePipe(_root.Element))
                {
                    SystemManager.CountRangeNumber(ref _root, true, dictionaryOfElementsAndPipeFixtureInformation);
                }
            }
        }

        /// <summary>
        /// The fixture calculation still writes SK onto the tree nodes and resets the fitting
        /// parameters. SystemManager receives null instead of the dictionary built here.
        /// </summary>
        public void CollectAdditionalDataForSystemOnlyForPipeTypes()
        {
            Dictionary<string, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation = CalculateFixturesForSystemTreeElement();

            // Получить информацию о спецификации по элементам системы.
            SystemTreeSpecificElements systemTreeSpecificElements = new SystemTreeSpecificElements();
            SystemManager.CollectAdditionalInformationForSystemWithInvisiblePoints(ref _root,
               null, ref systemTreeSpecificElements);
        }

        /// <summary>
        /// The root's total comes from CalculateTreeFixtures, which counts only descendants. That
        /// total is stored on the root before CalculateFixtureElements runs, because the recursion
        /// reads the parent's stored count for invisible points. Any exception returns null.
        /// </summary>
        private Dictionary<string, PipeFixtureInformation> CalculateFixturesForSystemTreeElement()
        {
            try
            {
                PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();

                // Создать дополнительные расчетные данные по элементам системы.
                pipeFixtureInformation = CalculateTreeFixtures(_root, pipeFixtureInformation);

                // Записать информацию в корневой элемент.
                _root.PipeFixtureInformation = pipeFixtureInformation;

                Dictionary<string, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation = new Dictionary<string, PipeFixtureInformation>();
                // Invisible points have no element, so they are keyed by their Guid string.
                // Elements are keyed by their integer id string. A root with neither gets no
                // entry.
                if (_root.InvisiblePoint)
                {
                    dictionaryOfElementsAndPipeFixtureInformation.Add(_root.invisiblePointId.ToString(), pipeFixtureInformation);
                }
                else if (_root.Element != null)
                {
                    dictionaryOfElementsAndPipeFixtureInformation.Add(_root.Id.IntegerValue.ToString(), pipeFixtureInformation);
                }

                CalculateFixtureElements(_root, ref dictionaryOfElementsAndPipeFixtureInformation);

                return dictionaryOfElementsAndPipeFixtureInformation;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The flag is passed by ref, so the missing-parameter message appears at most once per
        /// call. The private id list is not cleared here, so a fitting marked by an earlier call on
        /// this instance gets its parameter written again but is not added to the new setElements.
        /// </summary>
        public void SetDesignPoints(bool showDesignPointParameterMissing = true, bool assignDesignPointParameter = true)
        {
            setElements = new List<Autodesk.Revit.DB.Element>();
            SetDesignPoints(_root, ref setElements, ref showDesignPointParameterMissing, assignDesignPointParameter);
        }

        /// <summary>
        /// Depth-first pass that gives each node its fixture count and adds it to the dictionary.
        /// It resets pipe fittings to NotDefined along the way. A child's count is stored before
        /// recursing into it, because the next level reads it as e.PipeFixtureInformation.
        /// </summary>
        private void CalculateFixtureElements(SystemTreeElement e,
            ref Dictionary<string, PipeFixtureInformation> dictionaryOfElementsAndPipeFixtureInformation)
        {

            try
            {

                // The reset is inside its own try, so a failed parameter write does not stop the
                // counting below.
                if (e.Element != null && e.Element.Category != null && e.Element.Category.Id != null && e.Element.Category.Id != ElementId.InvalidElementId)
                {
                    if (e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                    {
                        SystemGlobalParameters.SetDesignParameterForElement(e.Element, (int)FireFightingDefineDesignPointStatus.NotDefined);
                    }
                }
            }
            catch { }

            // A sprinkler or plumbing fixture with no children gets a count of 1.
            // CalculateTreeFixtures counts only descendants, so without this a leaf fixture would
            // read 0.
            if (e.Childs == null || e.Childs != null && e.Childs.Count == 0)
            {
                if (e.Element != null && e.Element.Category != null)
                {
                    if (e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures ||
                        e.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                    {
                        PipeFixtureInformation pfi = new PipeFixtureInformation();
                        pfi.SK = 1;
                        e.PipeFixtureInformation = pfi;
                    }
                }
            }

            foreach (SystemTreeElement child in e.Childs)
            {
                // The count is the number of sprinkler and fixture descendants of the child.
                PipeFixtureInformation pipeFixtureInformation = new PipeFixtureInformation();
                pipeFixtureInformation = CalculateTreeFixtures(child, pipeFixtureInformation);

                // For an invisible point, the count becomes the parent's count minus the subtree
                // counts of sibling invisible points with a lower orderNumber. Example: the parent
                // holds 10 and earlier siblings hold 4 and 3 below them, so this point gets 10 - 7
                // = 3. The earlier siblings are recounted with CalculateTreeFixtures, not read
                // from their stored values.
                if (child.InvisiblePoint && child.Parent != null)
                {
                    int counted = 0;
                    // Вычитаем все предыдущие значения
                    foreach (SystemTreeElement prevChild in e.Childs)
                    {
                        if (prevChild != null)
                        {
                            if (prevChild.InvisiblePoint)
                            {
                                if (prevChild != null && prevChild.orderNumber < child.orderNumber)
                                {
                                    PipeFixtureInformation pipeFixtureInformationPrev = new PipeFixtureInformation();
                                    pipeFixtureInformationPrev = CalculateTreeFixtures(prevChild, pipeFixtureInformationPrev);
                                    counted = counted + pipeFixtureInformationPrev.SK;
                                }
                            }
                        }
                    }
                    pipeFixtureInformation.SK = e.PipeFixtureInformation.SK - counted;

                }
                child.PipeFixtureInformation = pipeFixtureInformation;

                // Element ids take precedence over Guids. The first entry for a key wins, and
                // invisible points with Guid.Empty get no entry.
                if (child.Element != null && !dictionaryOfElementsAndPipeFixtureInformation.ContainsKey(child.Id.IntegerValue.ToString()))
                {
                    dictionaryOfElementsAndPipeFixtureInformation.Add(child.Id.IntegerValue.ToString(), pipeFixtureInformation);
                }
                else if (child.InvisiblePoint && child.invisiblePointId != Guid.Empty)
                {
                    if (!dictionaryOfElementsAndPipeFixtureInformation.ContainsKey(child.invisiblePointId.ToString()))
                    {
                        dictionaryOfElementsAndPipeFixtureInformation.Add(child.invisiblePointId.ToString(), pipeFixtureInformation);
                    }
                }

                if (child.Element != null && child.Element.Category != null && child.Element.Category.Id != null && child.Element.Category.Id != ElementId.InvalidElementId)
                {
                    if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting)
                    {
                        SystemGlobalParameters.SetDesignParameterForElement(child.Element, (int)FireFightingDefineDesignPointStatus.NotDefined);
                    }
                }

                CalculateFixtureElements(child, ref dictionaryOfElementsAndPipeFixtureInformation);
            }
        }

        /// <summary>
        /// Adds 1 to SK for each sprinkler or plumbing fixture found anywhere below e, not counting
        /// e itself. FixturIdList keeps each id once, while SK counts every time a fixture is
        /// reached. Example: a fitting with two sprinkler children and a pipe leading to a third
        /// ends with SK 3.
        /// </summary>
        private PipeFixtureInformation CalculateTreeFixtures(SystemTreeElement e, PipeFixtureInformation pipeFixtureInformation)
        {
            foreach (SystemTreeElement child in e.Childs)
            {
                if (child.Element != null && child.Element.Category != null)
                {
                    if (child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PlumbingFixtures ||
                        child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Sprinklers)
                    {
                        pipeFixtureInformation.SK = pipeFixtureInformation.SK + 1;
                        if (!pipeFixtureInformation.FixturIdList.Contains(child.Element.Id.IntegerValue))
                        {
                            pipeFixtureInformation.FixturIdList.Add(child.Element.Id.IntegerValue);
                        }
                    }

                }
                pipeFixtureInformation = CalculateTreeFixtures(child, pipeFixtureInformation);
            }
            return pipeFixtureInformation;
        }

        /// <summary>
        /// Visits every node. Each pipe fitting or invisible point whose count is above
        /// FireRatingMaxValue (for example 19 with the limit at 18) starts a CheckLeaves search
        /// below it. Recursion continues into all children either way, so nested nodes can start
        /// searches again. The private id list keeps setElements free of repeats.
        /// </summary>
        private void SetDesignPoints(SystemTreeElement e, ref List<Autodesk.Revit.DB.Element> setElements, ref bool showDesignPointParameterMissing, bool assignDesignPointParameter)
        {
            if (setElements == null)
            {
                setElements = new List<Autodesk.Revit.DB.Element>();
            }

            foreach (SystemTreeElement child in e.Childs)
            {
                // Назначаем исполнения только для фитингов трубопроводов, не для сооружений и воздуховодов.
                if ((child.Element != null && child.Element.Category != null && child.Element.Category.Id != null && child.Element.Category.Id != ElementId.InvalidElementId
                    && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting) || child.InvisiblePoint)
                {
                    if (child.PipeFixtureInformation.SK > FireRatingMaxValue)
                    {
                        CheckLeaves(child, ref setElements, ref showDesignPointParameterMissing, assignDesignPointParameter);
                    }
                }

                SetDesignPoints(child, ref setElements, ref showDesignPointParameterMissing, assignDesignPointParameter);
            }
        }

        /// <summary>
        /// Descends only through children whose count is at least FireRatingMaxValue. A fitting or
        /// invisible point is marked when its count equals the limit or none of its own children
        /// reaches the limit. Example with limit 18: a child at 18 is marked; a child at 20 whose
        /// children hold 12 and 8 is marked; a child at 20 with a child at 19 is searched deeper.
        /// </summary>
        private void CheckLeaves(SystemTreeElement e, ref List<Autodesk.Revit.DB.Element> setElements, ref bool showDesignPointParameterMissing, bool assignDesignPointParameter)
        {
            foreach (SystemTreeElement child in e.Childs)
            {
                if (child.PipeFixtureInformation.SK >= FireRatingMaxValue)
                {
                    if ((child.Element != null && child.Element.Category != null && child.Element.Category.Id != null && child.Element.Category.Id != ElementId.InvalidElementId
                        && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting) || child.InvisiblePoint)
                    {
                        bool isLeave = true;
                        foreach (SystemTreeElement localChild in child.Childs)
                        {
                            if (localChild.PipeFixtureInformation.SK >= FireRatingMaxValue)
                            {
                                isLeave = false;
                            }
                        }



                        // After a child is marked, each path ends in break. The remaining siblings
                        // of e are not examined in this call, and the marked child is not searched
                        // further.
                        if (child.PipeFixtureInformation.SK <= FireRatingMaxValue || isLeave)
                        {
                            child.DesignPoint = true;

                            // Setting the design point is only needed when user wants to use it
                            if (child.Element == null || !assignDesignPointParameter) break;

                            // Check if design point shared parameter is present in the document
                            if (showDesignPointParameterMissing)
                            {
                                try
                                {
                                    Parameter parDesignPoint = child.Element.get_Parameter(SystemGlobalParameters.DesignPoint_ParameterName);
                                    if (parDesignPoint != null)
                                    {
                                        showDesignPointParameterMissing = false;
                                    }
                                    else
                                    {
                                        //Show a messagebox if project parameter is not set to give a hint why design points  won't be set
                                        if (Ac.Gui.Forms.Progress.IsShown)
                                        {
                                            Ac.Gui.Forms.Progress.Hide();
                                        }
                                        try
                                        {
                                            MessageBox.Show(string.Format(Localization.GetString("messageNoDesignPoint"),
                                            SystemGlobalParameters.DesignPoint_ParameterName,
                                            _commandata.Application.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting).Name),
                                            ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                                        }
                                        catch
                                        {
                                         //needed for documents with read-only worksets:
                                         //getting the item PipeFitting returns a invalid operation which stops exectution.
                                            MessageBox.Show(string.Format(Localization.GetString("messageNoDesignPoint"),
                                            SystemGlobalParameters.DesignPoint_ParameterName,
                                            "Pipe Fittings"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                                        }
                                        showDesignPointParameterMissing = false;
                                        if (!Ac.Gui.Forms.Progress.IsShown)
                                        {
                                            Ac.Gui.Forms.Progress.Show(false);
                                        }
                                    }
                                }
                                catch { } //to avoid crashes in case parameter is not found
                            }


                            // The parameter is written before the duplicate check. The id list
                            // below decides only whether the element is added to setElements
                            // again.
                            SystemGlobalParameters.SetDesignParameterForElement(child.Element, (int)FireFightingDefineDesignPointStatus.Defined);

                            // Не производить установку параметра, если этот элемент уже имеется в списке.
                            // Исключает замещение готовых раннее установленных параметров.
                            if (setPointElements.Contains(child.Element.Id))
                            {
                                break;
                            }
                            else
                            {
                                setPointElements.Add(child.Element.Id);
                            }

                            setElements.Add(child.Element);
                            break;
                        }

                    }

                    // Reached for children at or above the limit that were not marked here,
                    // including ones that are neither fittings nor invisible points. The search
                    // passes through them.
                    CheckLeaves(child, ref setElements, ref showDesignPointParameterMissing, assignDesignPointParameter);
                }
            }
        }

        /// <summary>
        /// Задает исполнения, для системы с невидимыми точками (представлена как группа коаксиальных моделей).
        /// В системах с невидимыми точками, исполнения стоит производить для сооружений и для фиксированных участков трубопроводов, не разрывая их.
        /// В сооружении Спринклер, линии оборудования и тройниках, расположенных на магистральном ответвлении - 1 в счетчике, остальные - 0. 
        /// </summary>
        /// <param name="systemTreeElement"> </param>
        /// <param name="visitedElements"></param>
        public void SetDesignPointsForTreeWithInvisiblePoints(SystemTreeElement systemTreeElement, ref List<string> visitedElements)
        {
            // Children typed Range or Sprinkler are skipped without recursion, and so are children
            // without additional info. Other children are marked when they are an invisible point
            // or a pipe fitting whose count is between 1 and MaxSprinklerCount. Recursion stops
            // below any child where a design point was set, so a branch gets at most one mark on
            // each path.
            if (systemTreeElement.Childs != null && systemTreeElement.Childs.Count > 0)
            {
                foreach (SystemTreeElement child in systemTreeElement.Childs)
                {
                    // Два варианта работы метода: для коаксиальных наборов моделей, и для системы с трубами.
                    // Если для полного набора элементов установлены параметры, тогда переходим на другой уровень вложенности.
                    // Проверка для вырожденного случая в системе с коаксильными моделями, когда цепочка из спринклеров является корневым элементом.
                    if (systemTreeElement.Childs.Count == 1 && child.SystemTreeElementAdditionalInfo != null && (child.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Range ||
                        child.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Sprinkler))
                    {
                        // The method returns instead of skipping the child. When the only child is
                        // a range or sprinkler run, nothing under this node is visited.
                        return;
                    }

                    if (child.SystemTreeElementAdditionalInfo != null && child.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Range
                        && child.SystemTreeElementAdditionalInfo.PipeAssignedType != PipeAssignedType.Sprinkler)
                    {
                        bool wasSet = false;
                        if (child.InvisiblePoint || (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting))
                        {

                            // A count of 0 is excluded, so branches without sprinklers are never
                            // marked.
                            if (child.PipeFixtureInformation.SK != 0 && child.PipeFixtureInformation.SK <= MaxSprinklerCount)
                            {
                                bool moveToNext = false;
                                // A fitting directly under an invisible point is passed over, and
                                // the search continues below it.
                                if (child.Element != null && child.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting
                                    && child.Parent.InvisiblePoint)
                                {
                                    moveToNext = true;
                                }

                                // A fitting that is not a Range fitting yields to a Range fitting
                                // reached through a single-child chain while the count is still
                                // within the limit, so the lower distribution fitting gets the
                                // mark instead.
                                if (!moveToNext && child.SystemTreeElementAdditionalInfo.FittingType != FittingType.Range)
                                {
                                    // Check that no fittings of Range type reached SprinklerPerRangeCount

                                    ChechIfFittingWillReachDistribution(ref moveToNext, child, true, MaxSprinklerCount);
                                }


                                if (!moveToNext)
                                {
                                    // A Range fitting tries the rule-based choice first. If no
                                    // rule picks an element, the fitting itself is marked below.
                                    if (child.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                                    {
                                        CheckChildrenForSidedAndCenterDistributionFittings(child, ref wasSet);
                                    }

                                    if (!wasSet)
                                    {
                                        child.DesignPoint = true;
                                        wasSet = true;
                                    }
                                }
                            }
                        }

                        // wasSet can be true because another fitting on the route was marked.
                        // Either way the search does not go deeper under this child.
                        if (!wasSet)
                        {
                            SetDesignPointsForTreeWithInvisiblePoints(child, ref visitedElements);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows a chain of single children downward. It sets moveToNext when the lone child is a
        /// Range fitting and the current node's count is within maxSprinklerCount. Example: fitting
        /// with count 12, then a pipe with 12, then a Range fitting: at the pipe, 12 &lt;= 18, so
        /// moveToNext becomes true. A branch or a dead end stops the search and leaves the flag
        /// false.
        /// </summary>
        private void ChechIfFittingWillReachDistribution(ref bool moveToNext, SystemTreeElement child,
            bool firstElement, int maxSprinklerCount)
        {
            if (!moveToNext)
            {
                if (child.Childs != null && child.Childs.Count == 1)
                {
                    if (child.Childs[0].SystemTreeElementAdditionalInfo.FittingType == FittingType.Range && child.PipeFixtureInformation.SK <= maxSprinklerCount)
                    {
                        moveToNext = true;
                        return;
                    }
                    else
                    {
                        ChechIfFittingWillReachDistribution(ref moveToNext, child.Childs[0], false, maxSprinklerCount);
                    }
                }
                else if (firstElement && (child.Childs.Count > 1))
                {
                    moveToNext = false;
                }
            }
        }

        /// <summary>
        /// Collects the Range fittings along the route, from the child down, then reverses the list
        /// so the farthest comes first. The farthest fitting's connection type and sprinkler count
        /// define the run. Unknown type means nothing is chosen.
        /// </summary>
        private void CheckChildrenForSidedAndCenterDistributionFittings(SystemTreeElement child, ref bool wasSet)
        {

            List<SystemTreeElement> distributionFittingsOnRoute = new List<SystemTreeElement>();
            if (child.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
            {
                distributionFittingsOnRoute.Add(child);

            }
            if (child.Childs != null && child.Childs.Count > 0)
            {
                CollectAllDistributionFittingsOnRoute(child, ref distributionFittingsOnRoute);
            }

            if (distributionFittingsOnRoute != null && distributionFittingsOnRoute.Count > 0)
            {

                distributionFittingsOnRoute.Reverse();

                RangeConnectionType junctionType = distributionFittingsOnRoute[0].SystemTreeElementAdditionalInfo.RangeConnectionType;

                if (junctionType != RangeConnectionType.Unknown)
                {

                    int sprinklerCount = distributionFittingsOnRoute[0].SystemTreeElementAdditionalInfo.RangeSprinklerCount;
                    int distributionFittingsCount = 0;

                    // Counts consecutive fittings from the far end that share the same sprinkler
                    // count and connection type. The first mismatch ends the run.
                    foreach (SystemTreeElement element in distributionFittingsOnRoute)
                    {
                        if (element.SystemTreeElementAdditionalInfo.RangeSprinklerCount == sprinklerCount &&
                            element.SystemTreeElementAdditionalInfo.RangeConnectionType == junctionType)
                        {
                            distributionFittingsCount++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // The run's sprinklers in rule units, per side for a centered connection: 7 on
                    // each of 5 fittings give 17. The rule row without a count is matched on it.
                    int runSprinklerCount = junctionType == RangeConnectionType.Centerd ? sprinklerCount * distributionFittingsCount / 2 : sprinklerCount * distributionFittingsCount;

                    // Если тип соединения Центральное, то учитываем половину количества спринклеров.
                    // Для нечетного количества используется правило без количества спринклеров.
                    if (junctionType == RangeConnectionType.Centerd)
                    {
                        // Example: 8 sprinklers on a centered fitting become 4 per side, while 7
                        // becomes -1. A -1 value matches only rule rows without a count.
                        if (sprinklerCount % 2 != 0)
                        {
                            sprinklerCount = -1;
                        }
                        else
                        {
                            sprinklerCount = sprinklerCount / 2;
                        }
                    }

                    DataRow dataRowSprinklerCount = GetRuleRowForCountedJunctions(junctionType, sprinklerCount, distributionFittingsCount, runSprinklerCount);

                    if (dataRowSprinklerCount != null)
                    {
                        // The cast requires the column to hold an int. Any other type throws here,
                        // outside any catch.
                        int maxSprinklerCount = (int)dataRowSprinklerCount["MaxSprinklerCount"];

                        // Пробегаем по распределительным тройникам, до тех пор пока не будет достигнут предел по
                        // количеству спринклеров. Тот в котором будет достигнут предел получит исполнение.
                        SystemTreeElement designPointElement = null;
                        foreach (SystemTreeElement element in distributionFittingsOnRoute)
                        {
                            // The loop does not break, so the last match wins. That is the fitting
                            // nearest the start of the route whose count is within the limit,
                            // which is doubled for centered connections. Example with limit 12 and
                            // counts 6, 12, 18 from the far end: the fitting holding 12 gets the
                            // mark.
                            if (junctionType == RangeConnectionType.Sided && element.PipeFixtureInformation.SK <= maxSprinklerCount)
                            {
                                designPointElement = element;
                            }
                            else if (junctionType == RangeConnectionType.Centerd && element.PipeFixtureInformation.SK <= maxSprinklerCount * 2)
                            {
                                designPointElement = element;
                            }
                        }

                        if (designPointElement != null)
                        {
                            designPointElement.DesignPoint = true;
                            wasSet = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first pass takes rows with the same junction type and sprinkler count where count
        /// times fittings is at least the row's MaxSprinklerCount. The last such row wins. Example:
        /// sided, 3 per fitting, 5 fittings = 15, so a row with max 12 matches and a row with max
        /// 18 does not. Only when nothing matches does the second pass compare runSprinklerCount
        /// against the rows with count -1. Any exception returns null.
        /// </summary>
        private DataRow GetRuleRowForCountedJunctions(RangeConnectionType junctionType, int sprinklerCount, int distributionFittingsCount, int runSprinklerCount)
        {
            DataRow dataRow = null;
            try
            {
                bool sprinklerFound = false;

                foreach (DataRow element in DesignPointRulesSetDT.Rows)
                {
                    if (((RangeConnectionType)element["JunctionType"]) == junctionType)
                    {
                        if (sprinklerCount == (int)element["SprinklerCount"])
                        {
                            if (sprinklerCount * distributionFittingsCount >= (int)element["MaxSprinklerCount"])
                            {
                                sprinklerFound = true;
                                dataRow = element;
                            }
                        }
                    }
                }

                // Если количество не найдено в правилах, ищем доп правило с пустым количеством спринклеров
                if (!sprinklerFound)
                {
                    foreach (DataRow element in DesignPointRulesSetDT.Rows)
                    {
                        if (((RangeConnectionType)element["JunctionType"]) == junctionType)
                        {
                            if (-1 == (int)element["SprinklerCount"])
                            {
                                if (runSprinklerCount >= (int)element["MaxSprinklerCount"])
                                {
                                    sprinklerFound = true;
                                    dataRow = element;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                dataRow = null;
            }

            return dataRow;
        }


        /// <summary>
        /// Ordinary pipes are walked through. Range fittings are added in the order they are met
        /// from the top down, which is why the caller reverses the list. The walk continues below a
        /// non-pipe node only when its parent has a single child, so at a branch a Range fitting is
        /// added but not searched further.
        /// </summary>
        private void CollectAllDistributionFittingsOnRoute(SystemTreeElement child, ref List<SystemTreeElement> distributionFittingsOnRoute)
        {
            foreach (SystemTreeElement element in child.Childs)
            {
                if (element.Element != null && element.Element is MEPCurve && !SystemManager.IsRangePipe(element.Element))
                {
                    // Проверяем, что если трубы, то проверяем, что не RangePipe для олного оборудования.
                    CollectAllDistributionFittingsOnRoute(element, ref distributionFittingsOnRoute);
                }
                else
                {

                    // Below a sprinkler-typed node, non-fitting children are skipped. A fitting
                    // ends the walk of this node, leaving its remaining children unvisited.
                    if (child.SystemTreeElementAdditionalInfo.PipeAssignedType == PipeAssignedType.Sprinkler)
                    {
                        // При расчете вложенности, не учитываем что фитинг распррелительный дожен быть только между RangeType

                        if (child.Element == null || child.Element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_PipeFitting)
                        {
                            continue;
                        }

                        return;
                    }
                    else
                    {
                        if (element.SystemTreeElementAdditionalInfo.FittingType == FittingType.Range)
                        {
                            distributionFittingsOnRoute.Add(element); // Collect here only distribution fittings from RangeType
                        }

                        if (child.Childs.Count == 1) // We need to go deeper only if only one child in this node, else we assume that only one fitting to be distribution
                        {
                            CollectAllDistributionFittingsOnRoute(element, ref distributionFittingsOnRoute);

                        }
                    }
                }

            }
        }





    }

}
