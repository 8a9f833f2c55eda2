/*
 * Walks a Revit pipe run from the selected element and collects each visited connector's owner,
 * element id and pressure drop into a DataTable, in both internal and display units.
 * TestConnectorInfo takes the selected element's inflow connector, follows it to an outflow
 * connector and passes that connector's owning pipe to ProceedPipes. ProceedPipes records a pipe's
 * inflow connector only when the pipe's section number matches a reference section. The reference
 * section is kept in _currentSectionNumber, which is captured on the first ProceedPipes call of an
 * instance and kept for later calls.
 */
using System.Data;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

using PelreLia.Revit.BID.ExtentionsLC.Common;

namespace PelreLia.Revit.BID.ExtentionsLC.Dev
{
    public class Dev1
    {
        ExternalCommandData _commandData;

        /// <summary>
        /// -1 means no reference section has been captured yet; ProceedPipes sets it once.
        /// </summary>
        int _currentSectionNumber = -1;

        public Dev1(ExternalCommandData commandData)
        {
            _commandData = commandData;
        }

        public void TestPressureDrop()
        {
            Element selElement = ElementInfoCS.GetElementSelected(_commandData);
            var connectorInfo = new ConnectorInfo(selElement);

            // 100 Pa converted into Revit's internal pressure units through MyUnit.
            double p01 = MyUnit.CovertToAPI(100, DisplayUnitType.DUT_PASCALS);
            
            foreach (Connector connector in connectorInfo.Connectors)
            {
                
            }

        }

        public void TestConnectorInfo()
        {
            try
            {
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("Element", typeof(Element));
                dataTable.Columns.Add("Id", typeof(int));
                dataTable.Columns.Add("PresureDropRevit", typeof(double));
                dataTable.Columns.Add("PresureDropDisplay", typeof(double));

                Element selElement = ElementInfoCS.GetElementSelected(_commandData);
                ConnectorInfo connectorInfo = new ConnectorInfo(selElement);
                // ConnectorInfo is asked for the selected element's connector whose flow direction
                // is In.
                Connector startConnector = connectorInfo.GetConnector(FlowDirectionType.In);

                AddRow(ref dataTable, startConnector);

                if (startConnector != null)
                {
                    // GetConnectorFromAllRefs is asked for an Out-direction connector among those
                    // linked to startConnector.
                    Connector nextConnector = ConnectorInfo.GetConnectorFromAllRefs(startConnector, FlowDirectionType.Out);

                    if (nextConnector != null)
                    {
                        // The walk continues only when that connector belongs to a Pipe; fittings
                        // and equipment end it here.
                        Pipe nextPipe = nextConnector.Owner as Pipe;

                        if (nextPipe != null)
                        {
                            ProceedPipes(ref dataTable, nextPipe);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        void ProceedPipes(ref DataTable dataTable, Pipe pipe)
        {
            // On the first call the pipe's own section number becomes the reference, or -1 when
            // the parameter is absent, so the first pipe always passes the check below.
            if(_currentSectionNumber < 0)
            {
                _currentSectionNumber = ElementInfoCS.GetParameterValueAsInteger(pipe, BuiltInParameter.SYMBOL_SECTION_NUMBER, -1);
            }

            int sectionNumber = ElementInfoCS.GetParameterValueAsInteger(pipe, BuiltInParameter.SYMBOL_SECTION_NUMBER, -1);

            // Pipes in another section add no row, e.g. reference 3 and this pipe in section 5.
            if (sectionNumber != _currentSectionNumber)
            {
                return;
            }

            ConnectorInfo connectorInfo = new ConnectorInfo(pipe);
            Connector startConnector = connectorInfo.GetConnector(FlowDirectionType.In);

            AddRow(ref dataTable, startConnector);
        }

        private void AddRow(ref DataTable dataTable, Connector connector)
        {
            DataRow row = dataTable.NewRow();

            row["Element"] = connector.Owner;
            row["Id"] = connector.Owner.Id.IntegerValue;
            row["PresureDropRevit"] = connector.PressureDrop;
            // The display column uses the active document's piping pressure units, rounded to 3
            // decimals; PresureDropRevit keeps the raw internal value.
            row["PresureDropDisplay"] = System.Math.Round(MyUnit.CovertFromAPI(_commandData.Application.ActiveUIDocument.Document,
                UnitType.UT_Piping_Pressure, connector.PressureDrop), 3);

            dataTable.Rows.Add(row);
        }
    }
}
