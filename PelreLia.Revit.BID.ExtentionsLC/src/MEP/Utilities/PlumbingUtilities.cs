/*
 * Helpers for Revit pipes: they connect placeholder pipes at tees and crosses, place tee, cross,
 * elbow or transition fittings where connectors meet at a point, list the sizes that match a pipe
 * type, and stretch, split or create pipes. The connect and fitting methods first sort the pipes
 * or connectors so that collinear ones sit in fixed positions, then pass them in that order to
 * PlumbingUtils or MEPSystemUtilities. Most public methods catch every exception, log it through
 * DebugUtilities and return false or null. Several methods regenerate the document after a change
 * so that later reads see the new geometry, which needs an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;

namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities
{
  /// <summary>
  /// Every member is static and the class keeps no fields, so calls share nothing but the Revit
  /// document reached through their arguments.
  /// </summary>
  public class PlumbingUtilities
  {
    /// <summary>
    /// Returns true only when all three pipes meet at one endpoint of pipe1 and the tee connection
    /// succeeds; any other case, including an exception, gives false.
    /// </summary>
    public static bool ConnectPipePlaceholdersAtTee( Pipe pipe1, Pipe pipe2, Pipe pipe3 )
    {
      try
      {
        List<MEPCurve> cells = new List<MEPCurve>();
        // Orders the pipes so the collinear pair comes first and the branch third; if no pair is
        // collinear the list stays empty, the queries below count zero and the method returns
        // false.
        if( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe2  ) )
        {
          cells.Add( pipe1 );
          cells.Add( pipe2 );
          cells.Add( pipe3 );
        }
        else if( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe3 ) )
        {
          cells.Add( pipe1 );
          cells.Add( pipe3 );
          cells.Add( pipe2 );
        }
        else if( MyGeometry.IsCollinearLocationCurveCurves( pipe2, pipe3 ) )
        {
          cells.Add( pipe2 );
          cells.Add( pipe3 );
          cells.Add( pipe1 );
        }
        Autodesk.Revit.DB.Element element0 = pipe1;
        Autodesk.Revit.DB.Document document = element0.Document;

        // The search point starts at endpoint 0 of pipe1's curve; endpoint 1 is tried further down
        // if the pipes do not all meet here.
        Curve curve = MyGeometry.GetLocationCurveCurve( element0 ) as Line;
        XYZ p = MyGeometry.GetEndPoint( curve, 0 );
        // For each pipe, takes the smaller of the distances from p to its two curve ends and keeps
        // the pipe if that distance is under 0.001. For example, a pipe running from (0,0,0) to
        // (5,0,0) with p at (5,0,0) has distances 5 and 0, so it is kept.
        var values0 = ( from cell in cells
                        let x = new
                        {
                          item = cell,
                          locationCurveLine = MyGeometry.GetLocationCurveCurve( cell ) as Line
                        }
                        let y = new
                        {
                          x.item,
                          x.locationCurveLine,
                          p0 = MyGeometry.GetEndPoint( x.locationCurveLine, 0 )
                        }
                        let z = new
                        {
                          y.item,
                          y.locationCurveLine,
                          y.p0,
                          p1 = MyGeometry.GetEndPoint( y.locationCurveLine, 1 )
                        }
                        let w = new { z.item, z.locationCurveLine, z.p0, z.p1, dist0 = p.DistanceTo( z.p0 ) }
                        let t = new { w.item, w.locationCurveLine, w.p0, w.p1, w.dist0, dist1 = p.DistanceTo( w.p1 ) }
                        let min = new { t.item, t.locationCurveLine, t.p0, t.p1, t.dist0, t.dist1, dist = t.dist0 <= t.dist1 ? t.dist0 : t.dist1 }
                        where min.dist < 0.001
                        select min.item );
        // The query is deferred and Count() runs it. A count of 3 means every pipe ends at p, so
        // their connectors at p can form a tee.
        if( values0.Count() == 3 )
        {
          List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint( cells, p );
          return PlumbingUtils.ConnectPipePlaceholdersAtTee( document, connectors[0], connectors[1], connectors[2] );
        }

        // None of the pipes met at the first end, so the same test is repeated at pipe1's other
        // endpoint.
        p = MyGeometry.GetEndPoint( curve, 1 );
        var values1 = ( from cell in cells
                        let x = new { item = cell, locationCurveLine = MyGeometry.GetLocationCurveCurve( cell ) as Line }
                        let y = new { x.item, x.locationCurveLine, p0 = MyGeometry.GetEndPoint( x.locationCurveLine, 0 ) }
                        let z = new { y.item, y.locationCurveLine, y.p0, p1 = MyGeometry.GetEndPoint( y.locationCurveLine, 1 ) }
                        let w = new { z.item, z.locationCurveLine, z.p0, z.p1, dist0 = p.DistanceTo( z.p0 ) }
                        let t = new { w.item, w.locationCurveLine, w.p0, w.p1, w.dist0, dist1 = p.DistanceTo( w.p1 ) }
                        let min = new { t.item, t.locationCurveLine, t.p0, t.p1, t.dist0, t.dist1, dist = t.dist0 <= t.dist1 ? t.dist0 : t.dist1 }
                        where min.dist < 0.001
                        select min.item );
        if( values1.Count() == 3 )
        {
          List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint( cells, p );
          return PlumbingUtils.ConnectPipePlaceholdersAtTee( document, connectors[0], connectors[1], connectors[2] );
        }
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
      return false;
    }

    /// <summary>
    /// Unlike the tee overload, this passes element ids, with the pipe outside the collinear pair
    /// placed first and the pair after it.
    /// </summary>
    public static bool ConnectPipePlaceholdersAtCross( Pipe pipe1, Pipe pipe2, Pipe pipe3 )
    {
      try
      {
        Document document = pipe1.Document;
        List<MEPCurve> cells = new List<MEPCurve>();
        // If no pair is collinear, cells stays empty and cells[0] below throws; the catch logs it
        // and false is returned.
        if( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe2 ) )
        {
          cells.Add( pipe3 );
          cells.Add( pipe1 );
          cells.Add( pipe2 );
        }
        else if ( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe3 ) )
        {
          cells.Add( pipe2 );
          cells.Add( pipe1 );
          cells.Add( pipe3 );
        }
        else if ( MyGeometry.IsCollinearLocationCurveCurves( pipe2, pipe3 ) )
        {
          cells.Add( pipe1 );
          cells.Add( pipe2 );
          cells.Add( pipe3 );
        }
        return PlumbingUtils.ConnectPipePlaceholdersAtCross( document, cells[ 0 ].Id, cells[ 1 ].Id, cells[ 2 ].Id );
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
      return false;
    }

    /// <summary>
    /// Passes the two pipe ids straight to PlumbingUtils with no reordering or collinearity check.
    /// </summary>
    public static bool ConnectPipePlaceholdersAtCross( Pipe pipe1, Pipe pipe2 )
    {
      try
      {
        Document document = pipe1.Document;
        return PlumbingUtils.ConnectPipePlaceholdersAtCross( document, pipe1.Id, pipe2.Id );
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
      return false;
    }

    /// <summary>
    /// Splits four pipes into pipe1 with its collinear partner and the remaining two, then connects
    /// the connectors of both pairs at the point found by the collinearity check.
    /// </summary>
    public static bool ConnectPipePlaceholdersAtCross( Pipe pipe1, Pipe pipe2, Pipe pipe3, Pipe pipe4 )
    {
      try
      {
        XYZ p = null;
        List<MEPCurve> cells0 = new List<MEPCurve>();
        List<MEPCurve> cells1 = new List<MEPCurve>();
        // The check fills p through ref. If no partner of pipe1 is collinear, p stays null and
        // both lists stay empty; any exception that follows is caught and false is returned.
        if( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe2, ref p ) )
        {
          cells0.Add( pipe1 );
          cells0.Add( pipe2 );
          cells1.Add( pipe3 );
          cells1.Add( pipe4 );
        }
        else if ( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe3, ref p ) )
        {
          cells0.Add( pipe1 );
          cells0.Add( pipe3 );
          cells1.Add( pipe2 );
          cells1.Add( pipe4 );
        }
        else if ( MyGeometry.IsCollinearLocationCurveCurves( pipe1, pipe4, ref p ) )
        {
          cells0.Add( pipe1 );
          cells0.Add( pipe4 );
          cells1.Add( pipe2 );
          cells1.Add( pipe3 );
        }
        List<Connector> connectors0 = MEPSystemUtilities.GetConnectorsAtPoint( cells0, p );
        List<Connector> connectors1 = MEPSystemUtilities.GetConnectorsAtPoint( cells1, p );
        Document document = pipe1.Document;
        return PlumbingUtils.ConnectPipePlaceholdersAtCross( document, connectors0[ 0 ], connectors0[ 1 ], connectors1[ 0 ], connectors1[ 1 ] );
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
      return false;
    }

    /// <summary>
    /// Creates a placeholder from p1 to p2 that takes the type, level and diameter of pipe p.
    /// Nothing is caught here, so a failure reaches the caller.
    /// </summary>
    public static Pipe CreatePlaceholder( Pipe p, XYZ p1, XYZ p2 )
    {
      ElementId pipeTypeId = p.PipeType.Id;
      ElementId levelId = p.GetLevel().Id;
      XYZ xyz = MyGeometry.GetEndPoint( MyGeometry.GetLocationCurveCurve(p) , 0 );
      Pipe pipe = Pipe.CreatePlaceholder( p.Document, pipeTypeId, levelId, p1, p2 );
      // The diameter is read from the source and set on the new placeholder after it has been
      // created.
      double d = p.GetParameterValueAsDoubleNotNullable( BuiltInParameter.RBS_PIPE_DIAMETER_PARAM );
      pipe.SetParameterValue( BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, d );
      return pipe;
    }

    /// <summary>
    /// Picks a fitting from the number of connectors found at pdPoint: three give a tee, four a
    /// cross, and two a transition or an elbow. Any other count or a null list places nothing.
    /// mainVector only matters for the cross.
    /// </summary>
    public static void AddFittings( Document _document, XYZ pdPoint, ref FamilyInstance fi, XYZ mainVector = null )
    {
      try
      {
        // Reset first, so every path that creates no fitting leaves the caller's fi as null.
        fi = null;
        List<Connector> connectors = MEPSystemUtilities.GetConnectorsAtPoint( _document, pdPoint  );
        if( connectors != null )
        {
          // Tee case: the connectors are reordered so that the two with collinear directions sit
          // at 0 and 1 and the branch at 2. If 0 and 1 are already collinear, or no pair is, the
          // order stays as found.
          if( connectors.Count == 3 )
          {
            if( !MyGeometry.IsCollinearVectors( connectors[ 0 ].CoordinateSystem.BasisZ, connectors[ 1 ].CoordinateSystem.BasisZ, 0.001 ) )
            {
              if( MyGeometry.IsCollinearVectors( connectors[ 0 ].CoordinateSystem.BasisZ, connectors[ 2 ].CoordinateSystem.BasisZ, 0.001 ) )
              {
                SwapConnectors( connectors, 1, 2 );
              }
              else if( MyGeometry.IsCollinearVectors( connectors[ 1 ].CoordinateSystem.BasisZ, connectors[ 2 ].CoordinateSystem.BasisZ, 0.001 ) )
              {
                // Swapping 0 and 2 turns [c0,c1,c2] into [c2,c1,c0], which puts the collinear pair
                // c2 and c1 at 0 and 1.
                SwapConnectors( connectors, 0, 2 );
              }
            }
            fi = MEPSystemUtilities.NewTeeFitting( _document, connectors[ 0 ], connectors[ 1 ], connectors[ 2 ] );

            DocumentManager.RegenerateDocument( _document );
          }
          else if( connectors.Count == 4 )
          {
            // Cross case: the connectors are arranged so that 0 with 1 and 2 with 3 form the
            // collinear pairs. flag stays false, and no cross is made, when no such pairing
            // exists. For example, pairs 0-3 and 1-2 become [c0,c3,c2,c1] after swapping 1 and 3.
            bool flag = false;
            if( MyGeometry.IsCollinearVectors( connectors[ 0 ].CoordinateSystem.BasisZ, connectors[ 1 ].CoordinateSystem.BasisZ, 0.001 )
              &&  MyGeometry.IsCollinearVectors( connectors[ 2 ].CoordinateSystem.BasisZ, connectors[ 3 ].CoordinateSystem.BasisZ, 0.001 ) )
            {
              flag = true;
            }
            else if( MyGeometry.IsCollinearVectors( connectors[ 0 ].CoordinateSystem.BasisZ, connectors[ 2 ].CoordinateSystem.BasisZ, 0.001 ) 
              && MyGeometry.IsCollinearVectors( connectors[ 1 ].CoordinateSystem.BasisZ, connectors[ 3 ].CoordinateSystem.BasisZ, 0.001 ) )
            {
              flag = true;
              SwapConnectors( connectors, 1, 2 );
            }
            else if( MyGeometry.IsCollinearVectors( connectors[ 0 ].CoordinateSystem.BasisZ, connectors[ 3 ].CoordinateSystem.BasisZ, 0.001 )
              && MyGeometry.IsCollinearVectors( connectors[1].CoordinateSystem.BasisZ, connectors[2].CoordinateSystem.BasisZ, 0.001) )
            {
              flag = true;
              SwapConnectors( connectors, 1, 3 );
            }
            if( flag )
            {
              bool b = false;
              // When mainVector is given and is not collinear with the 0-1 run, the 2-3 pair is
              // passed first. b keeps the default call below from making a second fitting.
              if( mainVector != null && !MyGeometry.IsCollinearVectors( mainVector, connectors[ 0 ].CoordinateSystem.BasisZ, 0.001 ) )
              {
                fi = MEPSystemUtilities.NewCrossFitting( _document, connectors[ 2 ], connectors[ 3 ], connectors[ 0 ], connectors[ 1 ] );
                b = true;
              }
              if( !b )
              {
                fi = MEPSystemUtilities.NewCrossFitting( _document, connectors[ 0 ], connectors[ 1 ], connectors[ 2 ], connectors[ 3 ] );
              }
              DocumentManager.RegenerateDocument( _document );
            }

          }
          else if( connectors.Count == 2  )
          {
            List<FamilyInstance> fit = new List<FamilyInstance>();
            List<Pipe> pipe = new List<Pipe>();
            // Sorts each connector's owner into fittings or pipes. An owner that is neither adds
            // nothing, so neither branch below matches.
            QualifyElement( connectors[ 0 ].Owner, ref fit, ref pipe );
            QualifyElement( connectors[ 1 ].Owner, ref fit, ref pipe );
            // A pipe meeting an existing fitting gets a transition fitting.
            if( fit.Count == 1 && pipe.Count == 1 )
            {
              fi = MEPSystemUtilities.NewTransitionFitting( _document, connectors[ 0 ], connectors[ 1 ] );
              DocumentManager.RegenerateDocument( _document );
            }
            else if ( pipe.Count == 2 )
            {
              Curve c0 = MyGeometry.GetLocationCurveCurve( pipe[ 0 ] );
              Curve c1 = MyGeometry.GetLocationCurveCurve( pipe[ 1 ] );
              XYZ d0 = MyGeometry.GetVectorOfCurve( c0 );
              XYZ d1 = MyGeometry.GetVectorOfCurve( c1 );
              // The angle between the curve directions, in radians, picks the fitting. For
              // example, 1.5708 differs from pi/2 by about 0.000004, which is under 0.01, so an
              // elbow is placed.
              double angle = d0.AngleTo(d1);
              if( Math.Abs( Math.PI / 2.0 - angle ) < 0.01 )
              {
                fi = MEPSystemUtilities.NewElbowFitting( _document, connectors[ 0 ], connectors[ 1 ] );
                DocumentManager.RegenerateDocument( _document );
              }
              else
              {
                // Pipes that are not at right angles get a fitting only when they are parallel
                // within 0.001 and their diameters differ by more than 0.001; other angles, such
                // as pi/3, get nothing.
                double d2 = pipe[ 0 ].GetParameterValueAsDoubleNotNullable( BuiltInParameter.RBS_PIPE_DIAMETER_PARAM );
                double d3 = pipe[ 1 ].GetParameterValueAsDoubleNotNullable( BuiltInParameter.RBS_PIPE_DIAMETER_PARAM );
                // A zero angle means the curve directions point the same way. Pipes whose
                // directions are opposite, with an angle near pi, are treated the same.
                if( ( Math.Abs( angle ) < 0.001 || Math.Abs( Math.PI - angle ) < 0.001 ) && Math.Abs( d2 - d3 ) > 0.001 )
                {
                  fi = MEPSystemUtilities.NewTransitionFitting( _document, connectors[ 0 ], connectors[ 1 ] );
                  DocumentManager.RegenerateDocument( _document );
                }
              } 
            }
          }
        }
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
    }

    /// <summary>
    /// Exchanges two entries in place, so the caller's list itself is reordered.
    /// </summary>
    private static void SwapConnectors( List<Connector> connectors, int i, int j )
    {
      Connector c = connectors[ i ];
      connectors[ i ] = connectors[ j ];
      connectors[ j ] = c;
    }

    /// <summary>
    /// Each cast is tested separately. A Pipe is an MEPCurve rather than a FamilyInstance, so an
    /// element lands in one list at most.
    /// </summary>
    public static void QualifyElement( Autodesk.Revit.DB.Element element, ref List<FamilyInstance> fiList, ref List<Pipe> pipeList )
    {
      Pipe pipe = element as Pipe;
      if( pipe != null )
      {
        pipeList.Add( pipe );
      }
      FamilyInstance fi = element as FamilyInstance;
      if( fi != null )
      {
        fiList.Add( fi );
      }
    }

    /// <summary>
    /// Builds a two-column table with one row per size from GetMepSizes, kept in its ascending
    /// order. If GetMepSizes returns null, the foreach throws and the catch returns null.
    /// </summary>
    public static DataTable GetMepSizesData( PipeType pipeType )
    {
      try
      {
        List<MEPSize> mepSizes = PlumbingUtilities.GetMepSizes( pipeType );
        Document document = pipeType.Document;
        DataTable result = new DataTable();
        result.Columns.Add( GlobalConstantsBid.Value_ColumnName );
        result.Columns.Add( GlobalConstantsBid.Display_ColumnName );
        foreach( var current in mepSizes )
        {
          // The value column keeps the raw NominalDiameter as text, while the display column holds
          // the size formatted through MyUnit for the pipe size unit type.
          string value = MyUnit.CovertFromAPI_Fractional( document, UnitType.UT_PipeSize, current.NominalDiameter, true, 3 );
          result.Rows.Add( current.NominalDiameter.ToString(), value );
        }
        return result;
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
      return null;
    }

    /// <summary>
    /// Walks the document's pipe size settings level by level, from material to connection type to
    /// schedule to sizes. Only branches whose element matches the pipe type's material, connection
    /// type and class by UniqueId are kept.
    /// </summary>
    public static List<MEPSize> GetMepSizes( PipeType pipeType )
    {
      try
      {
        Document doc = pipeType.Document;
        PipeMaterialType pipeMaterialType = pipeType.Material;
        List<MEPSize> list = new List<MEPSize>();
        PipeSizeSettings pipeSizeSettings = PipeSizeSettings.GetPipeSizeSettings( doc );
        PipeSizeSettingIterator pipeSizeSettingIterator = pipeSizeSettings.GetPipeSizeSettingIterator();
        while( pipeSizeSettingIterator.MoveNext() )
        {
          KeyValuePair<ElementId,PipeConnections> keyValuePair = pipeSizeSettingIterator.Current;
          PipeMaterialType materialType = ElementInfoCS.GetElement( doc, keyValuePair.Key ) as PipeMaterialType;
          // Elements that are missing or of another type fail the cast and are skipped rather than
          // compared.
          if( materialType != null && materialType.UniqueId == pipeMaterialType.UniqueId )
          {
            PipeConnectionIterator pipeConnectionIterator = keyValuePair.Value.GetPipeConnectionIterator();
            while( pipeConnectionIterator.MoveNext() )
            {
              KeyValuePair<ElementId,PipeSchedules> keyValuePair2 = pipeConnectionIterator.Current;
              PipeConnectionType connectionType = ElementInfoCS.GetElement( doc, keyValuePair2.Key ) as PipeConnectionType;
              if( connectionType != null && connectionType.UniqueId == pipeType.ConnectionType.UniqueId )
              {
                PipeSchedules value = keyValuePair2.Value;
                PipeScheduleIterator pipeScheduleIterator = value.GetPipeScheduleIterator();
                while( pipeScheduleIterator.MoveNext() )
                {
                  KeyValuePair<ElementId,PipeSizes> keyValuePair3 = pipeScheduleIterator.Current;
                  PipeScheduleType pipeScheduleType = ElementInfoCS.GetElement( doc, keyValuePair3.Key ) as PipeScheduleType;
                  // Sizes are gathered only at the deepest level, where all three properties of
                  // the pipe type have matched.
                  if( pipeScheduleType != null && pipeScheduleType.UniqueId == pipeType.Class.UniqueId )
                  {
                    PipeSizes value2 = keyValuePair3.Value;
                    PipeSizeIterator pipeSizeIterator = value2.GetPipeSizeIterator();
                    while( pipeSizeIterator.MoveNext() )
                    {
                      Autodesk.Revit.DB.MEPSize current = pipeSizeIterator.Current;
                      list.Add( current );
                    }
                  }
                }
              }
            }
          }
        }
        // Sorted by nominal diameter. Duplicates are kept, and no match gives an empty list,
        // whereas an exception gives null.
        return list.OrderBy( item => item.NominalDiameter ).Select( item => item ).ToList<MEPSize>();
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " aaaa  ", exception );
      }
      return null;
    }

    /// <summary>
    /// Replaces the pipe's location with a new bound line from startPoint to endPoint. Pipes whose
    /// location is not a Line are left unchanged.
    /// </summary>
    public static void StrechPipe( Pipe pipe, XYZ startPoint, XYZ endPoint )
    {
      try
      {
        if(pipe != null )
        {
          Document document = pipe.Document;
          Line l = MyGeometry.GetLocationCurveCurve( pipe ) as Line;
          // The new line ignores the old geometry; only the Line check depends on it.
          if( l != null )
          {
            Line newLine = document.Application.Create.NewLineBound( startPoint, endPoint );
            LocationCurve locationCurve = MyGeometry.GetLocationCurve( pipe );
            locationCurve.Curve = newLine;
          }
        }
      }
      catch(Exception exception)
      {
        DebugUtilities.WriteLine( "  StrechPipe(Pipe pipe, XYZ startPoint, XYZ endPoint)  ", exception );
      }
    }

    /// <summary>
    /// Moves the endpoint nearer to point onto point and keeps the farther one. For example, ends
    /// (0,0,0) and (10,0,0) with point (-2,0,0) give d0 = 2 and d1 = 12, so the pipe becomes
    /// (-2,0,0) to (10,0,0).
    /// </summary>
    public static void StrechPipe( Pipe pipe, XYZ point )
    {
      try
      {
        if( pipe != null )
        {
          Document document = pipe.Document;
          Line l = MyGeometry.GetLocationCurveCurve( pipe ) as Line;
          if( l != null )
          {
            XYZ p0 = MyGeometry.GetEndPoint( l, 0 );
            XYZ p1 = MyGeometry.GetEndPoint( l, 1 );
            double d0 = point.DistanceTo( p0 );
            double d1 = point.DistanceTo( p1 );
            Line newLine = null;
            LocationCurve locationCurve = MyGeometry.GetLocationCurve( pipe );
            // When the distances are equal, the else branch moves endpoint 1.
            if( d1 > d0 )
            {
              newLine = document.Application.Create.NewLineBound( point, p1 );
            }
            else
            {
              newLine = document.Application.Create.NewLineBound( p0, point );
            }
            locationCurve.Curve = newLine;
          }
        }
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " StrechPipe(Pipe pipe, XYZ point)  ", exception );
      }
    }

    /// <summary>
    /// Splits a straight pipe at point and returns the new second piece. It returns null when the
    /// point is off the curve, at either end, or when the curve is not a Line.
    /// </summary>
    public static Pipe SplitPipe( Pipe pipe, XYZ point )
    {
      try
      {
        Pipe newPipe = null;
        Document document = pipe.Document;
        Curve lcCurve = MyGeometry.GetLocationCurveCurve( pipe );
        XYZ p0 = MyGeometry.GetEndPoint( lcCurve, 0 );
        XYZ p1 = MyGeometry.GetEndPoint( lcCurve, 1 );
        XYZ p  = MyGeometry.GetPointProjected( lcCurve, point );
        // The point must lie within 0.001 of the point that GetPointProjected returns and be more
        // than 0.001 from both ends; otherwise no piece shorter than that tolerance is made.
        if( p.DistanceTo( point )  < 0.001 && p.DistanceTo( p0 ) > 0.001 && p.DistanceTo( p1 )  > 0.001 )
        {
          Line l = MyGeometry.GetLocationCurveCurve( pipe ) as Line;
          LocationCurve locationCurve = MyGeometry.GetLocationCurve( pipe );
          if ( l != null )
          {
            Line newLine0 = document.Application.Create.NewLineBound( p0, p );

            // The original pipe is shortened to the first piece, from p0 to p.
            locationCurve.Curve = newLine0;

            // Regenerating before the copy makes the copy start from the shortened geometry.
            DocumentManager.RegenerateWithRefreshActiveView( document );

            XYZ v = MyGeometry.GetEndPoint( newLine0, 1 ) - MyGeometry.GetEndPoint( newLine0 , 0 );

            // Copying keeps the pipe's type and parameters. The offset v is then overwritten by
            // setting the curve. For example, ends (0,0,0) and (10,0,0) split at (4,0,0) give v =
            // (4,0,0), and the copy becomes (4,0,0) to (10,0,0).
            newPipe = ElementTransformUtilities.CopyElement( pipe, v ) as Pipe;
            if( newPipe != null )
            {
              LocationCurve locationCurve1 = MyGeometry.GetLocationCurve( newPipe );

              locationCurve1.Curve = document.Application.Create.NewLineBound( p, p1 );
            }

            DocumentManager.RegenerateWithRefreshActiveView( document );
          }
        }
        return newPipe;
      }
      catch(Exception exption)
      {
        DebugUtilities.WriteLine( " SplitPipe(Pipe pipe, XYZ point)  ", exption );
      }
      return null;
    }

    /// <summary>
    /// When disconect is true, DisconnectElement runs first with the caller's points list passed by
    /// ref; the split is the same either way.
    /// </summary>
    public static Pipe SplitPipe( Pipe pipe, XYZ point, bool disconect, ref List<XYZ> points )
    {
      try
      {
        if( disconect )
        {
          MEPSystemUtilities.DisconnectElement( pipe, ref points  );
        }
        return SplitPipe( pipe, point );
      }
      catch( Exception exption )
      {
        DebugUtilities.WriteLine( " SplitPipe(Pipe pipe, XYZ point, bool disconect, ref List<XYZ> points)  ", exption );
      }
      return null;
    }

    /// <summary>
    /// Creates a pipe of the given type between the two points, then sets its diameter. It returns
    /// null if any step throws.
    /// </summary>
    public static Pipe NewPipe( PipeType pipeType, XYZ point0, XYZ point1, double diameter )
    {
      try
      {
        Document document = pipeType.Document;

        Pipe pipe = document.Create.NewPipe( point0, point1, pipeType );
        // The document is regenerated between creating the pipe and setting the diameter
        // parameter.
        DocumentManager.RegenerateDocument( document );
        pipe.SetParameterValue( BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, diameter );
        return pipe;
      }
      catch( Exception exception )
      {
        DebugUtilities.WriteLine( " NewPipe(PipeType pipeType, XYZ point0, XYZ point1, double diameter)  ", exception );
      }
      return null;
    }



  }
}
