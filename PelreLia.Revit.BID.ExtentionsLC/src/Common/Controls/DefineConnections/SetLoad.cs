/*
 * Writes slab load values onto selected beam elements in a Revit document. For each beam, SetLoads
 * looks for structural framing instances that meet three conditions: the family name starts with
 * "PKE", the level matches the beam's, and the start or end location mark equals the beam's
 * location mark. It intersects each such instance's line with the beam's line to sort it to the
 * Left or Right side. The instance with the highest "g" on each side is kept; the larger side goes
 * to the beam's *_max parameters, the other to *_min, and a missing side is zeroed. Failures are
 * gathered per beam and shown together in one dialog at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PelreLia.Revit.BID.ExtentionsLC.Common.Controls;
using Ac.Mui;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.DefineConnections
{
  public class SetLoad
  {
    /// <summary>
    /// Source of the active UI document; SetLoads reads it on every call, so the document in focus
    /// at call time is the one searched.
    /// </summary>
    private ExternalCommandData _commandData;

    public SetLoad(ExternalCommandData commandData) { _commandData = commandData; }


    /// <summary>
    /// Processes each beam in elementsInfo on its own: an exception for one beam is caught,
    /// recorded with that beam's id, and the loop moves on. goodCooperation is copied into
    /// Beam_Slab_Good_Coop on each beam whose location curve is a line.
    /// </summary>
    public void SetLoads(HashSet<ElementInfoCS> elementsInfo, String accordingTo, Boolean goodCooperation)
    {
      int procesedElems = 0;
      string labelElement = Localization.GetString("labelElement");
      List<string> failedElements = new List<string>();
      {

        // Collected once per call and reused by the query for every beam, so all beams are matched
        // against the same set of framing elements.
        HashSet<Element> allElements = ElementInfoCS.GetElementsByTypeAndCategory(
        _commandData.Application.ActiveUIDocument.Document,
        typeof(FamilyInstance),
        BuiltInCategory.OST_StructuralFraming);

        foreach (ElementInfoCS el in elementsInfo)
        {
          // Parameter names shared by the beam reads below and by the query, which captures them.
          string FramingLocationMark = "Location Mark";
          string FramingStartLocationMark = "Start Location Mark";
          string FramingEndLocationMark = "End Location Mark";

          Element bim_el = el.Element;

          try
          {
            procesedElems++;
            // Width "b" is read from the beam's type element, not the instance, and later feeds
            // the eccentricity e = b/2 - extension/2.
            Element fi = ElementInfoCS.GetElement(bim_el.Document, bim_el.GetTypeId());
            double elemWidth = ElementInfoCS.GetParameterValueAsDoubleNotNullable(fi, "b");

            string bimElemFramingLocationMark = ElementInfoCS.GetParameterValueString(bim_el, FramingLocationMark);
            string bimElemFramingStartLocationMark = ElementInfoCS.GetParameterValueString(bim_el, FramingStartLocationMark);
            string bimElemFramingEndLocationMark = ElementInfoCS.GetParameterValueString(bim_el, FramingEndLocationMark);
            string bimElemLevel = el.Level;

            Curve bimElemLocCurveCurve = ElementInfoCS.GetLocationCurveCurve(bim_el);
            // Arcs and other non-line curves are skipped with continue, so such beams keep their
            // previous parameter values, Beam_Slab_Good_Coop included.
            if (!(bimElemLocCurveCurve is Line)) continue;

            // Start-to-end vector of the beam, not normalized; it is the reference against which
            // each slab direction is classified as Left or Right, so which side counts as left
            // follows the beam's drawn direction.
            XYZ bimElemLocCurveDirection = (MyGeometry.GetEndPoint(bimElemLocCurveCurve, 1) -
                                            MyGeometry.GetEndPoint(bimElemLocCurveCurve, 0));

            // Start at double.MinValue so the first slab found on a side always replaces it; a
            // side still at MinValue with a null slab means nothing was found there.
            double rightMaxG = double.MinValue;
            double leftMaxG = double.MinValue;
            Element rightPeakSlab = null;
            Element leftPeakSlab = null;
            Double? rightPeakSlabExtension = null;
            Double? leftPeakSlabExtension = null;

            //
            // Установить значения
            //

            var connectionsInfo = from item in allElements
                                  select new
                                  {
                                    // Each "into a" wraps the previous stage as field a, so
                                    // reaching back k stages takes k extra a's. At the where
                                    // clause a is the endPoint stage, a.a.a.a is the level stage,
                                    // and ten a's reach familyInstance. Inserting a stage shifts
                                    // every later path by one a.
                                    item,
                                    familyInstance = item as FamilyInstance
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    elini = new ElementInfoCS(a.familyInstance, true)
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    familyName = a.a.familyInstance.Symbol.Family.Name
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    flm = ElementInfoCS.GetParameterValueString(a.a.a.item, FramingLocationMark),
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    flmStart = ElementInfoCS.GetParameterValueString(a.a.a.a.item, FramingStartLocationMark)
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    flmEnd = ElementInfoCS.GetParameterValueString(a.a.a.a.a.item, FramingEndLocationMark)
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    level = a.a.a.a.a.elini.Level,
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    locationCurveCurve = MyGeometry.GetLocationCurveCurve(a.a.a.a.a.a.a.familyInstance),
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    startPoint = MyGeometry.GetEndPoint(a.locationCurveCurve, 0),
                                  }
                into a
                                  select new
                                  {
                                    a,
                                    endPoint = MyGeometry.GetEndPoint(a.a.locationCurveCurve, 1),
                                  }
                  into a
                                  where a.a.a.a.a.a.a.a.familyName.StartsWith("PKE", StringComparison.Ordinal) &&
                                        a.a.a.a.level == bimElemLevel
                                        && (
                                          bimElemFramingLocationMark == a.a.a.a.a.a.flmStart ||
                                          bimElemFramingLocationMark == a.a.a.a.a.flmEnd
                                        )
                                  select new
                                  {
                                    familyInstance = a.a.a.a.a.a.a.a.a.a.familyInstance,
                                    Id = a.a.a.a.a.a.a.a.a.a.familyInstance.Id.IntegerValue,
                                    familyName = a.a.a.a.a.a.a.a.familyName,
                                    FramingLocationMark = a.a.a.a.a.a.a.flm,
                                    FramingStartLocationMark = a.a.a.a.a.a.flmStart,
                                    FramingEndLocationMark = a.a.a.a.a.flmEnd,
                                    level = a.a.a.a.level,
                                    startPoint = a.a.startPoint,
                                    endPoint = a.endPoint,
                                    locationCurveCurve = a.a.a.locationCurveCurve,
                                  };

              // The query runs here, once per beam, and computes every projection for every
              // framing element before the where filter applies. An exception from any projection
              // surfaces in this loop and is caught for the current beam.
              foreach (var item in connectionsInfo)
              {
                  // Slabs with no "g" value are ignored entirely, even if they cross the beam.
                  double? n = ElementInfoCS.GetParameterValueAsDoubleNullable(item.familyInstance, "g");
                  if (n == null) continue;
                  // A null result means the two lines give no intersection point, and the slab is
                  // skipped.
                  XYZ point = MyGeometry.GetLinesIntersectionPoint(item.locationCurveCurve as Line, bimElemLocCurveCurve as Line);
                  if (point == null) continue;
                  XYZ conSectDirection = null;
                  double parameterValue = 0;
                  // The slab end nearer the intersection is taken as the one at the beam: its
                  // extension is read, and the direction points from the intersection toward the
                  // far end. For example, a slab from (0,0) to (5,0) meeting the beam at (0.1,0)
                  // uses Start Extension and direction (1,0,0).
                  if (point.DistanceTo(item.startPoint) < point.DistanceTo(item.endPoint))
                  {
                      conSectDirection = (item.endPoint - point).Normalize();
                      parameterValue = ElementInfoCS.GetParameterValueAsDoubleNotNullable(item.familyInstance, "Start Extension");
                  }
                  else
                  {
                      conSectDirection = (item.startPoint - point).Normalize();
                      parameterValue = ElementInfoCS.GetParameterValueAsDoubleNotNullable(item.familyInstance, "End Extension");
                  }
                  MyGeometry.VectorDirection gertVectorDirectionRes =
                      MyGeometry.GetVectorDirection(bimElemLocCurveDirection, conSectDirection);

                  // Right and Left results are taken as the two sides of the beam; any other
                  // direction result leaves the slab unused.
                  switch (gertVectorDirectionRes)
                  {
                      case MyGeometry.VectorDirection.Right:
                          {

                              // Only a strictly larger g replaces the current peak, so among equal
                              // g values on one side the first slab enumerated wins.
                              if (n > rightMaxG)
                              {
                                  rightMaxG = (double)n;
                                  rightPeakSlab = item.familyInstance;
                                  rightPeakSlabExtension = parameterValue;
                              }
                              break;
                          }
                      case MyGeometry.VectorDirection.Left:
                          {

                              if (n > leftMaxG)
                              {
                                  leftMaxG = (double)n;
                                  leftPeakSlab = item.familyInstance;
                                  leftPeakSlabExtension = parameterValue;
                              }


                              break;
                          }
                  }
              }

              // Written before any load values, whether or not slabs were found.
              ElementInfoCS.SetParameterValue(bim_el, "Beam_Slab_Good_Coop", goodCooperation);

              // A tie, including the case where no slab was found on either side (both still
              // double.MinValue), takes this branch, so the Left side is written as g_max and the
              // Right side as g_min.
              if (leftMaxG >= rightMaxG)
              {
                  // Example: left g=5 and right g=3 take this branch, giving g_max=5 with
                  // q_er_max, g_fl_max and q_max from the left slab, while the right slab fills
                  // the *_min fields.
                  if (leftPeakSlab != null)
                  {
                      ElementInfoCS.SetParameterValue(bim_el, "g_max", leftMaxG);
                      ElementInfoCS.SetParameterValue(bim_el, "q_er_max", ElementInfoCS.GetParameterValue(leftPeakSlab, "q_er"));
                      ElementInfoCS.SetParameterValue(bim_el, "g_fl_max", ElementInfoCS.GetParameterValue(leftPeakSlab, "g_fl"));
                      ElementInfoCS.SetParameterValue(bim_el, "q_max", ElementInfoCS.GetParameterValue(leftPeakSlab, "q"));
                      // For b=0.6 and extension 0.2 this gives 0.3 - 0.1 = 0.2. The extension is
                      // not null here because it is assigned together with the slab.
                      ElementInfoCS.SetParameterValue(bim_el, "e_max", elemWidth / 2 - (leftPeakSlabExtension / 2));
                  }
                  if (rightPeakSlab != null)
                  {
                      ElementInfoCS.SetParameterValue(bim_el, "g_min", rightMaxG);
                      ElementInfoCS.SetParameterValue(bim_el, "q_er_min", ElementInfoCS.GetParameterValue(rightPeakSlab, "q_er"));
                      ElementInfoCS.SetParameterValue(bim_el, "g_fl_min", ElementInfoCS.GetParameterValue(rightPeakSlab, "g_fl"));
                      ElementInfoCS.SetParameterValue(bim_el, "q_min", ElementInfoCS.GetParameterValue(rightPeakSlab, "q"));
                      ElementInfoCS.SetParameterValue(bim_el, "e_min", elemWidth / 2 - (rightPeakSlabExtension / 2));
                  }
              }
              else
              {
                  if (rightPeakSlab != null)
                  {
                      // Reached only when the right peak is strictly larger; the right slab
                      // becomes the max side and the left slab the min side.
                      ElementInfoCS.SetParameterValue(bim_el, "g_max", rightMaxG);
                      ElementInfoCS.SetParameterValue(bim_el, "q_er_max", ElementInfoCS.GetParameterValue(rightPeakSlab, "q_er"));
                      ElementInfoCS.SetParameterValue(bim_el, "g_fl_max", ElementInfoCS.GetParameterValue(rightPeakSlab, "g_fl"));
                      ElementInfoCS.SetParameterValue(bim_el, "q_max", ElementInfoCS.GetParameterValue(rightPeakSlab, "q"));
                      ElementInfoCS.SetParameterValue(bim_el, "e_max", elemWidth / 2 - (rightPeakSlabExtension / 2));
                  }
                  if (leftPeakSlab != null)
                  {
                      ElementInfoCS.SetParameterValue(bim_el, "g_min", leftMaxG);
                      ElementInfoCS.SetParameterValue(bim_el, "q_er_min", ElementInfoCS.GetParameterValue(leftPeakSlab, "q_er"));
                      ElementInfoCS.SetParameterValue(bim_el, "g_fl_min", ElementInfoCS.GetParameterValue(leftPeakSlab, "g_fl"));
                      ElementInfoCS.SetParameterValue(bim_el, "q_min", ElementInfoCS.GetParameterValue(leftPeakSlab, "q"));
                      ElementInfoCS.SetParameterValue(bim_el, "e_min", elemWidth / 2 - (leftPeakSlabExtension / 2));
                  }
              }

              // Runs after the writes above and overwrites them. With a slab on one side only,
              // that side has already gone to *_max, and all five *_min fields are reset to zero
              // here.
              if (rightPeakSlab == null || leftPeakSlab == null)
              {
                  ElementInfoCS.SetParameterValue(bim_el, "g_min", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "q_er_min", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "g_fl_min", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "q_min", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "e_min", 0d);
              }

              // With no slab on either side the tie branch wrote nothing, so the *_max fields are
              // zeroed here and the *_min fields by the block above.
              if (rightPeakSlab == null && leftPeakSlab == null)
              {
                  ElementInfoCS.SetParameterValue(bim_el, "g_max", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "q_er_max", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "g_fl_max", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "q_max", 0d);
                  ElementInfoCS.SetParameterValue(bim_el, "e_max", 0d);
              }

          }
          catch (Exception ex)
          {
            // The message combines the localized element label, the beam's integer id and the
            // exception message.
            failedElements.Add(labelElement + " " + bim_el.Id.IntegerValue + ": " + ex.Message);
          }
        }
        // Shown once after all beams, only when at least one beam failed, with one line per
        // failure.
        if (failedElements.Count > 0)
          TaskDialog.Show("SetLoads", string.Join(Environment.NewLine, failedElements));
      }
    }

    /// <summary>
    /// Zeros the g, q_er, g_fl and q fields on both the max and min side; unlike the zeroing in
    /// SetLoads it leaves e_max, e_min and Beam_Slab_Good_Coop unchanged.
    /// </summary>
    private void SetDefaultValues(Element element)
    {
        ElementInfoCS.SetParameterValue(element, "g_max", 0d);
        ElementInfoCS.SetParameterValue(element, "q_er_max", 0d);
        ElementInfoCS.SetParameterValue(element, "g_fl_max", 0d);
        ElementInfoCS.SetParameterValue(element, "q_max", 0d);

        ElementInfoCS.SetParameterValue(element, "g_min", 0d);
        ElementInfoCS.SetParameterValue(element, "q_er_min", 0d);
        ElementInfoCS.SetParameterValue(element, "g_fl_min", 0d);
        ElementInfoCS.SetParameterValue(element, "q_min", 0d);
    }
  }
}
