/*
 * Places radiators under windows for one family symbol. Init must run first, because it stores the
 * symbol, its document and the related elements that Execute reads. Execute collects windows from
 * those related instances and asks RadiatorParameters for placement data; the minimum width and
 * validation flags come from the selected rule's LayoutRuleValue. It inserts a wall-hosted
 * radiator for each entry that has no existing radiator uid, then writes flow, TC factor and
 * pressure drops onto it. Finally it serializes the persistence data that records the inserted
 * radiators.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.Calculate;
using PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.Common.Serializations.RuleParameters;
using System.Windows.Forms;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.Interfaces;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.RulesConfiguration;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.ByCategory.Rules
{
    public class UnderWindowsPower : IRule
    {
        
        #region Fields 
        private ElementInfoCS _elementInfo4Symbol;
        private FamilySymbol _familySymbol;
        private Document _document;
        private List<ElementInfoCS> _relatedElements;
        #endregion

        #region Implementation of IRule
        /// <summary>
        /// Returns this so the caller can chain Execute. If the element is not a FamilySymbol, the
        /// cast yields null and reading Document throws; the exception is logged and null is
        /// returned.
        /// </summary>
        public IRule Init(ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements)
        {
            try
            {
                _elementInfo4Symbol = elementInfo4Symbol;
                object value = elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName);
                _familySymbol = elementInfo4Symbol.Element as FamilySymbol;
                _document = _familySymbol.Document;
                _relatedElements = relatedElements;
                return this;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        public bool Execute()
        {
            // The guards below end the run with false before anything is inserted.
            if ( !DocumentManager.IsProjectInformationAccesibile(_familySymbol.Document, true))
            {
                return false;
            }

            // Documents that do not display metric units are rejected.
            if (_familySymbol.Document.DisplayUnitSystem != DisplayUnit.METRIC)
            {
                return false;
            }
            FamilyHostingBehavior famHostingBehavior = ElementInfoCS.GetFamilyHostingBehavior(_familySymbol);
            List<Element> FoundWindows = new List<Element>();
            foreach (ElementInfoCS relatedElement in _relatedElements)
            {
                FamilyInstance relatedElementFamilyInstance = relatedElement.Element as FamilyInstance;

                // For a hosted family, one related instance for which this check fails aborts the
                // whole run, even if earlier instances were accepted.
                if (!DocumentManager.IsActiveUIDocument(_familySymbol.Document, relatedElementFamilyInstance.Document)
                    && (famHostingBehavior != FamilyHostingBehavior.None))
                {
                    return false;
                }


                // FoundWindows is passed by ref and grows as each related instance is processed.
                RadiatorParameters.AddWindow(ref FoundWindows, relatedElementFamilyInstance);
            }

            RadiatorParameters radiatorParameters = new RadiatorParameters(_document);

            List<LinkedDocumentInformation> linkedDocumentInformation = DocumentManager.GetLinkedDocumentsInformation(_familySymbol.Document);
            radiatorParameters.LinkedDocumentInformationData = linkedDocumentInformation;

            // The persistence data is set up before GetData runs, so the placement step can use
            // it.
            radiatorParameters.InsertedRadiatorDataPersistenceData = InsertedRadiatorDataPersistence.Init(_document, linkedDocumentInformation, true);


            List<RadiatorParameters.InserRadiatorData> radiatorListForInsertOnlyData = null;

            // The selected configuration item is expected to be a RulesConfigurationItem;
            // otherwise the cast yields null and the next line throws.
            RulesConfigurationItem selectedConfigurationRuleItem = _elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName) as RulesConfigurationItem;
            RuleParameterSet selectedRuleParameters = selectedConfigurationRuleItem.RuleParameters;
            string layoutRuleValue = selectedRuleParameters.GetValueString("LayoutRuleValue");
            // The layout values pair a minimum width with the last GetData flag. "2" gives 0.75
            // with false, "5" gives 0.65 with false, "3" gives 0.75 with true and "4" gives 0.65
            // with true. Any other value, null included, keeps the default width and turns off
            // both flags.
            if (layoutRuleValue == "2")
            {
                radiatorParameters.MinimalRadiatorWidthPercent = 0.75;
                radiatorListForInsertOnlyData = radiatorParameters.GetData(_familySymbol, FoundWindows, true/*usePlusValidation*/, false);
            }
            else if (layoutRuleValue == "5")
            {
                radiatorParameters.MinimalRadiatorWidthPercent = 0.65;
                radiatorListForInsertOnlyData = radiatorParameters.GetData(_familySymbol, FoundWindows, true/*usePlusValidation*/, false);
            }
            else if (layoutRuleValue == "3")
            {
                radiatorParameters.MinimalRadiatorWidthPercent = 0.75;
                radiatorListForInsertOnlyData = radiatorParameters.GetData(_familySymbol, FoundWindows, true/*usePlusValidation*/, true);
            }
            else if (layoutRuleValue == "4")
            {
                radiatorParameters.MinimalRadiatorWidthPercent = 0.65;
                radiatorListForInsertOnlyData = radiatorParameters.GetData(_familySymbol, FoundWindows, true/*usePlusValidation*/, true);
            }
            else
            {
                radiatorListForInsertOnlyData = radiatorParameters.GetData(_familySymbol, FoundWindows, false, false);
            }

            foreach (RadiatorParameters.InserRadiatorData instRadiatorData in radiatorListForInsertOnlyData)
            {
                FamilyInstance insertedRadiator = null;

                // A new radiator is inserted only when no existing radiator uid was found;
                // otherwise insertedRadiator stays null.
                if (string.IsNullOrEmpty(instRadiatorData.FoundRadiatorUid))
                {
                    FamilyHostingBehavior instRadiatorDatafamHostingBehavior = famHostingBehavior;
                    // Only wall-hosted families lead to an insertion; any other hosting behavior
                    // inserts nothing.
                    switch (instRadiatorDatafamHostingBehavior)
                    {
                        case FamilyHostingBehavior.Wall:
                            RulesMain.InsetUnderWindow2SpatialElement(instRadiatorData.FamilySymbol as FamilySymbol, instRadiatorData.RelatedElement as FamilyInstance, selectedRuleParameters, ref insertedRadiator);
                            break;
                        default:
                            break;
                    }


                }

                // Any exception in this block is swallowed, so a failure for one entry skips its
                // remaining steps and the loop moves on to the next entry.
                try
                {
                    RadiatorParameters radPar = new RadiatorParameters(insertedRadiator, true);

                    radiatorParameters.AddInsertedRadiatorData(insertedRadiator, instRadiatorData.RelatedElement, null);

                    // Flow is derived from the entry's recalculated power and reused for both
                    // pressure drops below.
                    double flow = radPar.GetFlow(instRadiatorData.RecalculatedPower);
                    try
                    {
                        // A failure to set the TC factor is ignored and does not stop the flow
                        // from being written.
                        ElementInfoCS.SetParameterValue(insertedRadiator, RadiatorParameters.FactorTC_ParameterName, instRadiatorData.FactorTC);
                    }
                    catch (Exception)
                    {

                    }
                    // This write is outside any inner try, so if it fails both pressure drops are
                    // skipped.
                    ElementInfoCS.SetParameterValue(insertedRadiator, RadiatorParameters.Flow_ParameterName, flow);
                    
                    // The document is regenerated after the flow is written and before the
                    // pressure drops are set.
                    DocumentManager.RegenerateDocument(_document);

                    try
                    {
                        // The R and V pressure drops sit in separate tries, so one failing does
                        // not prevent the other from being set.
                        double tlakovaStrataR = radPar.GetPressureDropR(flow);
                        ElementInfoCS.SetParameterValue(insertedRadiator, RadiatorParameters.PressureDropR_ParameterName, tlakovaStrataR);
                    }
                    catch (Exception)
                    {

                    }

                    try
                    {
                        double tlakovaStrataV = radPar.GetPressureDropV(flow);
                        ElementInfoCS.SetParameterValue(insertedRadiator, RadiatorParameters.PressureDropV_ParameterName, tlakovaStrataV);
                    }
                    catch (Exception)
                    {

                    }

                    DocumentManager.RegenerateDocument(_document);
                }
                catch (Exception)
                {

                }



            }


            // Serialization runs after every entry has been handled, including entries whose steps
            // failed.
            radiatorParameters.InsertedRadiatorDataPersistenceData.Serialize(false);

            
            // True is returned once all guards pass, even when no radiator was inserted.
            return true;
            
        }
        #endregion
    }
}
