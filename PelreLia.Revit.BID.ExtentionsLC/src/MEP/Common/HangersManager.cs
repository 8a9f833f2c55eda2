/*
 * Moves and turns hanger families hosted on ducts or pipes so that they face a wall the user
 * picks, then writes the wall distance and angle into the hanger's parameters. ProceedPick and
 * ProceedBatch gather hangers and their host curves from the selection or from prompts, ask for a
 * wall, and pass each curve's hangers to RotateRound. RotateRound handles each hanger in its own
 * subtransaction. Hangers on non-vertical curves go to ProceedHorizontal. On vertical round curves
 * the hanger is turned step by step. On vertical rectangular curves MoveHanger snaps it to a duct
 * face, may recreate it on another face, and then SetWidthHeigth and SetDistance2WallData fill its
 * parameters. The document is regenerated between steps so that each geometry read sees the
 * previous move.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using PelreLia.Revit.BID.ExtentionsLC.Common;
using PelreLia.Revit.BID.ExtentionsLC.Utilities;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements;
using Autodesk.Revit.UI.Selection;
using PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses;
using PelreLia.Revit.BID.ExtentionsLC.Resources.ML;
using PelreLia.Revit.BID.ExtentionsLC.MEP.Utilities;
using RotatedFamilyAndConnection = PelreLia.Revit.BID.ExtentionsLC.InsertElements.InsertElements.RotatedFamilyAndConnection;
using SelectionCategoryFilter = PelreLia.Revit.BID.ExtentionsLC.Common.SelectionFilter.ElementCategoryFilter;
using HangersMessages = PelreLia.Revit.BID.ExtentionsLC.Resources.ML.HangersManager;


namespace PelreLia.Revit.BID.ExtentionsLC.MEP.Common
{
	public class HangersManager
	{
		/// <summary>
		/// Hanger parameters are found by these exact names, so the writes below only take effect
		/// when the family defines parameters with the same names.
		/// </summary>
		public static string DistanceTo_ParameterName = "Distance To";
		public static string DistanceToWall_ParameterName = "Distance to Wall";
		public static string DistanceToDeck_ParameterName = "Distance to Deck";
		public static string DeckSlope_ParameterName = "Deck Slope";
		public static string Angle_ParameterName = "Angle";
		public static string ConnectionRotated_ParameterName = "Connection Rotated";
		public static string FamilyRotated_ParameterName = "Family Rotated";
		public static string FlipWorkPlaneParameterName = "Flip Work Plane";

		/// <summary>
		/// Passed by ref into MoveHanger. MoveHanger sets it to NewInstance when it has deleted the
		/// hanger and placed a copy on another duct face. RotateRound then calls MoveHanger a
		/// second time with Second, on the returned copy.
		/// </summary>
		public enum ChangeMode
		{
			Undefined = 0,
			First = 1,
			Second = 2,
			NewInstance = 3
		}

		/// <summary>
		/// Set once in the constructor and shared by every method, so all edits go into the active
		/// document.
		/// </summary>
		string _transactionName = null;
		ExternalCommandData _commandData = null;
		Document _document = null;

		/// <summary>
		/// GetHangers collects only elements of this category as candidate hangers.
		/// </summary>
		private BuiltInCategory catStructConnections = BuiltInCategory.OST_StructConnections;

		/// <summary>
		/// Needs an active UI document, because the target document is read from it here.
		/// </summary>
		public HangersManager(ExternalCommandData commandData, string transactionName)
		{

			_transactionName = transactionName;
			_commandData = commandData;
			_document = _commandData.Application.ActiveUIDocument.Document;

		}
		/// <summary>
		/// изменение положения подвесов, прикрепленных на стенах
		/// </summary>
		private void RotateRound(Wall wall, MEPCurve mepCurve, List<FamilyInstance> hangers, XYZ pickedPoint)
		{
			// Both branches are per hanger, and they share connectionVector, which is computed
			// only once per call.
			Curve mepLc = mepCurve.GetLocationCurveCurve();

			if (mepLc == null)
			{
				//округлый объект- кривая не определена
				foreach (FamilyInstance fi in hangers)
				{
					ProceedHorizontal(fi, wall);
				}
				DocumentManager.RegenerateDocument(_document);
				return;
			}
			//вектор и линия
			XYZ lcVector = mepLc.GetVectorOfCurve();

			// Makes the axis vector point downward, at 90° or more from +Z, so angle measurements
			// about it have a fixed sense. Example: a curve vector of (0,0,1) is at 0° to +Z, so
			// it becomes (0,0,-1).
			if (XYZ.BasisZ.AngleTo(lcVector) < Math.PI / 2)
			{
				lcVector = lcVector * -1;
			}

			XYZ wallDirection = wall.Orientation;


			// Declared outside the hanger loop. It is filled from the first hanger's position
			// only, and every later hanger of this curve reuses it.
			XYZ connectionVector = null;
			var s = mepCurve.GetShape();
			switch (s)
			{
				case ConnectorProfileType.Round:
				case ConnectorProfileType.Rectangular:
					//перебираем все семейства, прикрепленные к воздуховоду

					foreach (FamilyInstance fi in hangers)
					{

						// Wraps the hanger so its connector direction can be read inside the loop.
						RotatedFamilyAndConnection rfac = new RotatedFamilyAndConnection(fi);

						//запускаем транзакцию для возможности отката в случае ошибки
						var subTransaction = SubTransactionUtilities.Start(_document);

						// Starts at 6π, a value AngleOnPlaneTo cannot return because its result
						// lies in [0, 2π). This means the convergence test cannot stop the first
						// pass.
						double rotationAngle = Math.PI * 6;
						try
						{
							int i = 0;
							// Each pass re-reads the hanger position. The loop ends when the
							// measured angle repeats the previous one, after one pass of
							// horizontal or rectangular handling, or when the connector direction
							// is missing.
							while (true == true)
							{
								i++;
								XYZ originalPoint = fi.GetLocationPointPoint();
								XYZ nearestPoint = mepLc.GetPointProjected(originalPoint);


								//точка, куда нужно повернуть коннектор (для хомутов- в сторону стены, для других по ближайшей точке к основанию объекта)
								if (connectionVector == null)
								{
									Line slopedLine = _commandData.Application.Application.Create.NewLineUnbound(originalPoint, wallDirection);
									List<Face> facesOfWall = null;
									List<XYZ> intersectionsOfWall = slopedLine.GetIntersections(wall, ref facesOfWall);
									// Takes the wall hit nearest to the hanger along a line
									// through it parallel to the wall normal.
									XYZ connectionPoint = intersectionsOfWall.Select(x => new { item = x, dist = originalPoint.DistanceTo(x) }).OrderBy(x => x.dist).Select(a => a.item).FirstOrDefault();
									connectionVector = originalPoint.GetVector(connectionPoint);
								}

								// Non-vertical curves are finished by ProceedHorizontal in a
								// single pass. Its result decides whether this hanger's changes
								// are kept or rolled back.
								if (lcVector.IsVertical() == false)
								{

									var result = ProceedHorizontal(fi, wall);
									if (result == true) SubTransactionUtilities.Commit(subTransaction);
									else SubTransactionUtilities.RollBack(subTransaction);

									break;
								}

								XYZ point2rotate = rfac.GetConnectionOrientation();
								if (point2rotate == null)
								{
									SubTransactionUtilities.RollBack(subTransaction);
									break;
								}

								// The angle is measured about the downward axis, from the wall
								// direction to the hanger's current connector direction.
								double myAngle = connectionVector.AngleOnPlaneTo(point2rotate, lcVector);

								// For round curves, during the first 20 passes a reading of π
								// (connector pointing away from the wall) is replaced by π/2, so
								// the hanger turns a quarter turn instead. If two passes in a row
								// read π, the second one equals the stored π/2 and counts as
								// converged.
								if ((s == ConnectorProfileType.Round) && (System.Math.Abs(Math.PI - myAngle) < 0.0001) && (i <= 20)) myAngle = Math.PI / 2;


								// An angle equal to the previous pass means the last move did not
								// change the orientation. The wall distance is then written and
								// the work is committed.
								if (Math.Abs(rotationAngle - myAngle) < 0.0001)
								{
									SetDistanceTo(wall, wallDirection, fi, nearestPoint);
									DocumentManager.RegenerateDocument(_document);
									SubTransactionUtilities.Commit(subTransaction);
									break;
								}
								rotationAngle = myAngle;

								XYZ rotatedPoint = null;
								bool hangerProcessed = false;
								switch (s)
								{
									case ConnectorProfileType.Round:
										// Rotates the hanger location about a vertical axis
										// through the projected curve point. Because the curve is
										// vertical here, that axis is the duct axis.
										rotatedPoint = originalPoint.GetPointRotated(nearestPoint, XYZ.BasisZ, myAngle);
										break;
									case ConnectorProfileType.Rectangular:
										// For rectangular curves a single call to MoveHanger does
										// the work. When it reports NewInstance, the replacement
										// instance is passed through MoveHanger again in Second
										// mode.
										ChangeMode changeMode = ChangeMode.First;
										FamilyInstance fi2 = MoveHanger(mepCurve, wall, fi, nearestPoint, lcVector, pickedPoint, ref changeMode);
										if (fi2 != null)
										{
											//устанавливаем ширину и высоту воздуховода в соответствии с размерами
											SetWidthHeigth(mepCurve, nearestPoint, fi2);
											DocumentManager.RegenerateDocument(_document);

											if (changeMode == ChangeMode.NewInstance)
											{
												changeMode = ChangeMode.Second;
												fi2 = MoveHanger(mepCurve, wall, fi2, nearestPoint, lcVector, pickedPoint, ref changeMode);
											}
											SubTransactionUtilities.Commit(subTransaction);
										}
										else
											SubTransactionUtilities.RollBack(subTransaction);
										// The loop stops after this pass whether MoveHanger
										// succeeded or not.
										hangerProcessed = true;
										break;
									default:
										break;
								}
								if (hangerProcessed) break;

								// Moves the hanger by the offset between its old and rotated
								// location. The next pass then measures the new angle.
								XYZ moveVector = rotatedPoint - originalPoint;
								fi.MoveElement(moveVector, true);
							}
						}
						catch
						{
							// Any exception undoes only this hanger's subtransaction. The loop
							// then continues with the next hanger.
							SubTransactionUtilities.RollBack(subTransaction);
						}
					}
					break;
				default:
					break;
			}


		}


		/// <summary>
		/// Casts an unbounded line from the axis point along the given vector and writes the
		/// distance to the nearest wall hit into "Distance to Wall". Example: axis point (0,0,0),
		/// vector (1,0,0) and a wall face at x=2 give 2 in internal units. If the line does not hit
		/// the wall, nothing is written. Errors are ignored.
		/// </summary>
		private void SetDistanceTo(Element wall, XYZ vector, FamilyInstance fi1, XYZ pointOnAxis)
		{
			try
			{
				DocumentManager.RegenerateDocument(_document);
				Line slopedLine = _commandData.Application.Application.Create.NewLineUnbound(pointOnAxis, vector);

				List<Face> facesOfWall = null;

				List<XYZ> intersectionsOfWall = slopedLine.GetIntersections(wall, ref facesOfWall);

				XYZ connectionPoint = intersectionsOfWall.Select(x => new { item = x, dist = pointOnAxis.DistanceTo(x) }).OrderBy(x => x.dist).Select(a => a.item).FirstOrDefault();

				if (connectionPoint != null)
				{
					double distance = pointOnAxis.DistanceTo(connectionPoint);
					fi1.SetParameterValue(DistanceToWall_ParameterName, distance);
				}
			}
			catch
			{

			}
			DocumentManager.RegenerateDocument(_document);

		}

		/// <summary>
		/// Обработка объекта- подвеса
		/// </summary>
		private FamilyInstance MoveHanger(MEPCurve mepCurve, Wall wall, FamilyInstance familyInstance, XYZ pointOnLocationLine, XYZ lcVector, XYZ pickedPoint, ref ChangeMode changeMode)
		{
			// Any failure, including an empty face list or no wall hit, is logged and returns
			// null.
			try
			{
				XYZ originalPoint = familyInstance.GetLocationPointPoint();

				//грани воздуховода
				List<Face> mepFaces = mepCurve.GetFacesAll();

				// совмещаем кронштейн с гранью воздуховода, к которой ближе всего
				double axisZ = pointOnLocationLine.Z;

				Curve mepLacationLine = mepCurve.GetLocationCurveCurve();

				// Keeps tessellated edges of planar duct faces that are not collinear with the
				// duct axis and whose face normal is not along the axis. These are the
				// cross-section edges of the side faces, sorted by length rounded to 5 decimals.
				var verticalFaces = mepFaces.Select(face => new { face, pf = face as PlanarFace })
					.SelectMany(a => MyGeometry.GetLinesTessellated(_document.Application, a.face), (a, lin) => new { a.face, a.pf, lin })
					.Select(a => new { a.face, a.pf, a.lin, coll = a.lin.IsCollinearCurves(mepLacationLine), leng = Math.Round(a.lin.Length, 5) })
					.Select(a => new
					{
						a.face,
						a.pf,
						a.lin,
						a.coll,
						a.leng,
						vectCol = a.pf != null ? lcVector.IsCollinearVectors(a.pf.Normal, 0.001) : true,
						faceNormal = a.pf != null ? a.pf.Normal : null
					})
					.OrderBy(a => a.leng)
					.Where(a => !a.coll && a.pf != null && !a.vectCol)
					.Select(a => new
					{
						a.leng,
						length = a.lin.Length,
						line = a.lin,
						a.face,
						p0 = MyGeometry.GetEndPoint(a.lin, 0),
						p1 = MyGeometry.GetEndPoint(a.lin, 1),
						a.faceNormal
					}
					)
					.ToList();

				// The hanger must sit on a planar face, whose normal is used below to prefer that
				// face.
				PlanarFace face = familyInstance.GetGeometryObjectFromFamilyInstanceHostFace() as PlanarFace;
				if (face == null) return null;


				XYZ faceVector = face.Normal;


				// Flattens each edge to the axis height and keys it by that line. An edge lying on
				// an already stored line is skipped, so each side of the cross section appears
				// once.
				Dictionary<Line, PlanarFace> dict = new Dictionary<Line, PlanarFace>();
				foreach (var f in verticalFaces)
				{
					XYZ p0 = new XYZ(f.p0.X, f.p0.Y, axisZ);
					XYZ p1 = new XYZ(f.p1.X, f.p1.Y, axisZ);
					XYZ middlePoint = MyGeometry.GetMiddlePoint(p0, p1);
					XYZ vector = MyGeometry.GetVector(f.p0, f.p1);
					Line line1 = _commandData.Application.Application.Create.NewLineUnbound(middlePoint, vector);
					XYZ pp0 = MyGeometry.GetPointProjected(line1, p0);
					XYZ pp1 = MyGeometry.GetPointProjected(line1, p1);
					Line lin = _commandData.Application.Application.Create.NewLineBound(pp0, pp1);


					bool proccedCollinear = false;
					foreach (var a in dict)
					{
						if (MyGeometry.IsOnCurve(lin, a.Key))
						{
							proccedCollinear = true;
							break;
						}
					}

					if (proccedCollinear == false)
					{
						PlanarFace pf = f.face as PlanarFace;
						if (pf != null)
							dict.Add(lin, pf);
					}
				}


				// For each side face, casts a line from the axis point along the face normal.
				// Faces hit exactly once are kept, sorted by the hit's distance from the hanger.
				// If none are kept, First throws and the method returns null.
				var l = dict.Select(item => new { item, normal = item.Value.Normal })
						.Select(a => new { a.item, a.normal, lin = _commandData.Application.Application.Create.NewLineUnbound(pointOnLocationLine, a.normal) })
						.Select(a => new { a.item, a.normal, pointsInt = MyGeometry.GetIntersections(a.lin, a.item.Value) })
						.Select(a => new
						{
							a.item,
							a.normal,
							mp = a.pointsInt != null && a.pointsInt.Count == 1 ? a.pointsInt[0] : null
						})
						.Select(a => new { a.item, a.normal, a.mp, dist = a.mp != null ? originalPoint.DistanceTo(a.mp) : -100.0 })
						.Where(a => a.mp != null && a.dist > -0.001)
						.OrderBy(a => a.dist)
						.Select(a => new { a.dist, a.normal, a.mp, a.item })
						.ToList();

				XYZ mp = l.First().mp;

				// The hanger is moved only if it is more than 0.01 away from the nearest face
				// point. A face whose normal matches the hanger's current host face normal wins
				// over the nearest one, so the hanger stays on its own side.
				if (originalPoint.DistanceTo(mp) > 0.01)
				{

					var angleVector = l.Select(a => new { item = a, angle = faceVector.AngleTo(a.normal) })
					.Where(a => Math.Abs(a.angle) < 0.001)
					.Select(a => new { a.angle, a.item });

					if (angleVector.Count() != 0) mp = angleVector.ToList()[0].item.mp;

					familyInstance.MoveElement(mp - originalPoint, true);
					DocumentManager.RegenerateDocument(_document);
					originalPoint = familyInstance.GetLocationPointPoint();
				}

				//Ищем все добавленные плоскости

				Dictionary<XYZ, PlanarFace> dictonary = new Dictionary<XYZ, PlanarFace>();


				// Groups faces by normal direction, with opposite faces sharing one entry. A
				// rectangular duct gives exactly 2 groups, and any other count returns null.
				foreach (var myFace in dict)
				{
					bool proccedParallel = false;
					foreach (var a in dictonary)
					{
						if (MyGeometry.IsCollinearVectors(myFace.Value.Normal, a.Key, 0.001))
						{
							proccedParallel = true;
							break;
						}
					}

					if (proccedParallel == false)
					{
						dictonary.Add(myFace.Value.Normal, myFace.Value);
					}

				}
				if (dictonary.Count != 2) return null;

				Line l1 = _commandData.Application.Application.Create.NewLineUnbound(pointOnLocationLine, dictonary.ElementAt(0).Value.Normal);

				Line l2 = _commandData.Application.Application.Create.NewLineUnbound(pointOnLocationLine, dictonary.ElementAt(1).Value.Normal);

				// Each group's normal line is cast against the wall and its nearest hit kept. Of
				// these hits, the one closest to the point the user clicked on the wall decides
				// the target side.
				List<PointAndFace> pointsData1 = MyGeometry.GetIntersections(l1, wall);

				List<PointAndFace> pointsData2 = MyGeometry.GetIntersections(l2, wall);

				List<PointAndFace> nearest = new List<PointAndFace>();

				AddNearest(ref nearest, pointsData1, pointOnLocationLine);
				AddNearest(ref nearest, pointsData2, pointOnLocationLine);

				var s = nearest.OrderBy((a) => pickedPoint.DistanceTo(a.Point)).FirstOrDefault();

				XYZ vect = MyGeometry.GetVector(pointOnLocationLine, s.Point);

				double dist2Wall = pointOnLocationLine.DistanceTo(s.Point);

				// The angle from the direction to the wall to the hanger's facing, measured about
				// the axis. At 0 the hanger already faces the wall, so only its parameters are
				// written.
				double angle = vect.AngleOnPlaneTo(familyInstance.FacingOrientation, lcVector);

				if (MyGeometry.IsAngle0(angle))
				{
					SetDistance2WallData(wall, familyInstance, mepCurve, dist2Wall);
					return familyInstance;
				}


				// Quarter, half and three-quarter turns are handled by re-placing the hanger on
				// the duct face in the wall's direction. Any other angle returns null.
				if (Math.Abs(Math.PI / 2 - angle) < 0.001 || Math.Abs(Math.PI - angle) < 0.001 || Math.Abs(3 * Math.PI / 2 - angle) < 0.001)
				{
					//заранее определяем точку, на которую будем ориентирован коннектор подвеса
					XYZ point2rotate = originalPoint.GetPointRotated(pointOnLocationLine, lcVector, angle);
					XYZ vect2 = MyGeometry.GetVector(pointOnLocationLine, point2rotate);
					// A bounded segment of 3000 units from the axis, so the intersections come
					// only from the duct's own faces along that direction.
					Line l3 = _commandData.Application.Application.Create.NewLineBound(pointOnLocationLine, pointOnLocationLine + vect2 * (3000));
					List<Face> faces1 = null;
					List<XYZ> points1 = MyGeometry.GetIntersections(l3, mepCurve, ref faces1);
					// The new instance is placed only when exactly one hit point and one face are
					// found. It uses the same type and the old instance's parameters, and the old
					// instance is deleted.
					if (points1.Count == 1 && faces1.Count == 1)
					{
						FamilyInstance fi = _document.Create.NewFamilyInstance(faces1[0], points1[0], new XYZ(), familyInstance.Symbol);
						DocumentManager.RegenerateDocument(_document);
						familyInstance.CopyAllInstanceParameters(fi);
						familyInstance.DeleteElement();

						DocumentManager.RegenerateDocument(_document);
						SetDistance2WallData(wall, fi, mepCurve, dist2Wall);

						changeMode = ChangeMode.NewInstance;
						return fi;
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" MoveHanger(MEPCurve mepCurve, Wall wall, FamilyInstance familyInstance  ", e);
			}

			return null;
		}

		/// <summary>
		/// Writes the axis-to-wall distance into "Distance To" and the facing-to-wall angle into
		/// "Angle".
		/// </summary>
		private void SetDistance2WallData(Wall wall, FamilyInstance familyInstance, MEPCurve mepCurve, double dist2Wall)
		{
			DocumentManager.RegenerateDocument(_document);

			familyInstance.SetParameterValue(DistanceTo_ParameterName, dist2Wall);

			XYZ wallOrientation = wall.Orientation;


			// When the facing is 90° or more from the wall normal (within 0.001), the normal is
			// reversed. Example: a facing opposite to the normal is at π, π/2 − π is below 0.001,
			// so the angle is measured against the reversed normal.
			if (Math.PI / 2 - familyInstance.FacingOrientation.AngleTo(wallOrientation) < 0.001)
			{
				wallOrientation = wall.Orientation * (-1);
			}


			Curve mepCurveL = mepCurve.GetLocationCurveCurve();
			XYZ mepCurveLv = mepCurveL.GetVectorOfCurve() * (-1);

			// Measured about the reversed curve vector, so the sign convention matches
			// RotateRound's downward axis on vertical curves.
			double angle = familyInstance.FacingOrientation.AngleOnPlaneTo(wallOrientation, mepCurveLv);

			familyInstance.SetParameterValue(Angle_ParameterName, angle);
			DocumentManager.RegenerateDocument(_document);
		}

		/// <summary>
		/// Добавляет ближайшую точку по расстоянию в список
		/// </summary>
		/// <param name="nearest"></param>
		/// <param name="pointsData"></param>
		/// <param name="point"></param>
		private void AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)
		{
			try
			{


				// An empty list adds nothing. A null list throws, and the exception is logged.
				var s = pointsData.OrderBy(a => point.DistanceTo(a.Point)).FirstOrDefault();

				if (s != null) nearest.Add(s);
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)  ", e);
			}
		}

		/// <summary>
		/// устанавливает ширину и высоту фитинга в соответствии с размерами воздуховода
		/// </summary>
		/// <param name="mepCurve"></param>
		/// <param name="pointOnLocationLine"></param>
		/// <param name="fi"></param>
		private void SetWidthHeigth(MEPCurve mepCurve, XYZ pointOnLocationLine, FamilyInstance fi)
		{
			// The hanger parameters are found by the localized labels of the duct width and height
			// parameters, so the family's parameter names must match the current UI language.
			string paramWith = LabelUtils.GetLabelFor(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
			string paramHeight = LabelUtils.GetLabelFor(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

			List<Face> mepFaces = mepCurve.GetFacesAll();
			Curve mepLacationLine = mepCurve.GetLocationCurveCurve();

			var faces1 = mepFaces.Select(face => new { face, lines = MyGeometry.GetLinesTessellated(_document.Application, face) })
				.SelectMany(a => a.lines, (a, lin) => new { a.face, lin })
				.Select(a => new { a.face, a.lin, coll = a.lin.IsCollinearCurves(mepLacationLine) })
				.Select(a => new { a.face, a.lin, a.coll, leng = Math.Round(a.lin.Length, 5) })
				.OrderBy(a => a.leng)
				.Where(a => !a.coll)
				.Select(a => new { a.leng, length = a.lin.Length, line = a.lin, a.face })
				.ToList();

			// The number of distinct rounded cross-section edge lengths tells the profile. One
			// length is a square, so width is used for both sizes. Two lengths are a rectangle.
			// Any other count sets nothing.
			List<double> lengths = faces1.Select(item => item.leng).Distinct().ToList();

			if (lengths.Count == 1)
			{
				double size = mepCurve.GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
				fi.SetParameterValue(paramWith, size);
				fi.SetParameterValue(paramHeight, size);
				return;
			}

			if (lengths.Count == 2)
			{
				try
				{
					// A 3000-unit segment along the hanger's facing picks out the duct face the
					// hanger points at.
					Line line = _commandData.Application.Application.Create.NewLineBound(pointOnLocationLine, pointOnLocationLine + fi.FacingOrientation * (3000));

					var f1 = mepCurve.GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
					var f2 = mepCurve.GetParameterValueAsDoubleNotNullable(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

					var faces2 = faces1.Select(item => new { item, points1 = MyGeometry.GetIntersections((Curve)line, item.face) })
						.Where(a => a.points1 != null && a.points1.Count > 0)
						.Select(a => a.item);

					// If that face's edge equals the duct width, width and height are swapped on
					// the hanger. Example: a 2×1 duct where the faced edge is 2 gets width 1 and
					// height 2.
					if (Math.Abs(faces2.First().leng - f1) < 0.001)
					{
						fi.SetParameterValue(paramWith, f2);
						fi.SetParameterValue(paramHeight, f1);
					}
					else
					{
						fi.SetParameterValue(paramWith, f1);
						fi.SetParameterValue(paramHeight, f2);
					}

				}
				catch
				{

				}
			}

		}

		/// <summary>
		/// Определяет все воздуховоды, на которые наложены семейства
		/// </summary>
		/// <param name="mepCurves"></param>
		/// <param name="fis"></param>
		private void GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)
		{
			try
			{
				if (mepCurves == null)
				{
					mepCurves = new List<MEPCurve>();
				}

				var elements = fis.Select(a => new { item = a, host = a.GetHost() })
					.Select(a => new { a.item, id = a.host != null ? a.host.UniqueId : null }).Where(a => a.id != null);

				List<string> ids = elements.Select(a => a.id).Distinct().ToList();
				foreach (string id in ids)
				{

					var element = ElementInfoCS.GetElement(_document, id);
					MEPCurve mc = element as MEPCurve;
					if (mc != null) mepCurves.Add(mc);
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)  ", e);
			}
		}


		/// <summary>
		/// Определяет все подвесы, которые прикреплены к воздуховоду
		/// </summary>
		/// <param name="hangers"></param>
		/// <param name="mepCurve"></param>
		private void GetHangers(ref List<FamilyInstance> hangers, MEPCurve mepCurve)
		{
			try
			{
				if (hangers == null)
				{
					hangers = new List<FamilyInstance>();
				}
				FilteredElementCollector collector = mepCurve.GetFilteredElementCollectorByBoundingBoxXYZ(true);

				collector.OfCategory(catStructConnections);

				var uid = mepCurve.UniqueId;

				foreach (var e in collector)
				{
					var fi = e as FamilyInstance;
					if (fi != null &&
						fi.Host != null &&
						fi.Host.UniqueId == uid &&
						!(hangers.Cast<Element>().ToList()
						.ContainsElementByUniqueId(e))
					)
					{
						hangers.Add(fi);
					}
				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" GetHangers(ref List<FamilyInstance> hangers, MEPCurve mepCurve)  ", e);
			}

		}

		/// <summary>
		/// Обработка выделенных воздуховодов
		/// </summary>
		/// <param name="els"></param>
		/// <returns></returns>
		public Result ProceedBatch(List<Element> els)
		{
			Wall wall = null;
			List<MEPCurve> mepCurves = new List<MEPCurve>();
			List<FamilyInstance> hangers = new List<FamilyInstance>();
			bool createdWall = false;

			// Family instances hosted by an MEP curve are taken as hangers, and so are instances
			// with no host at all. Instances on other hosts are ignored.
			foreach (Element e in els)
			{
				Wall w = e as Wall;
				if (w != null && createdWall == false)
				{
					if (wall == null) wall = w;
					else
					{
						wall = null;
						createdWall = true;
					}
				}
				MEPCurve mc = e as MEPCurve;
				if (mc != null)
				{
					mepCurves.Add(mc);
				}
				FamilyInstance fi = e as FamilyInstance;
				if (fi != null)
				{
					var host1 = fi.GetHost();
					if (host1 != null)
					{
						var mc2 = host1 as MEPCurve;
						if (mc2 != null)
						{
							hangers.Add(fi);
						}
					}
					else hangers.Add(fi);
				}
			}

			// If only hangers were selected, their host curves are looked up. If only curves were
			// selected, their hangers are collected.
			if (mepCurves.Count == 0)
			{
				GetMepCurves(ref mepCurves, hangers);
			}

			if (hangers.Count == 0)
			{
				foreach (MEPCurve mepCurve in mepCurves)
				{
					GetHangers(ref hangers, mepCurve);
				}
			}


			ISelectionFilter contextFilter = new SelectionCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);
			string message = ml.GetString(HangersMessages.messageSelectWall) + ". " + ml.GetString(HangersMessages.messageESC2Finish) + ".";
			XYZ pickedPoint = null;
			Element element = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, contextFilter, message, out pickedPoint, true);




			// Pressing ESC at the wall prompt ends with Succeeded. A non-wall element ends with
			// Cancelled.
			if (element == null) return Result.Succeeded;
			wall = element as Wall;
			if (wall == null) return Result.Cancelled;


			ProgressUtilities.ShowByCode("messgeUpdatingProject");
			int len = mepCurves.Count;
			string ss = len.ToString();
			int nn = 0;
			Ac.Gui.Forms.Progress.ProgressInit(len);
			if (mepCurves == null || mepCurves.Count <= 0)
			{
				if (hangers == null || hangers.Count == 0)
				{
					Ac.Gui.Forms.Progress.Hide();
					return Result.Cancelled;
				}
				// With no curves, the hangers are passed with a null curve.
				RotateRound(wall, null, hangers, pickedPoint);
			}
			foreach (MEPCurve mepCurve in mepCurves)
			{
				nn++;
				Ac.Gui.Forms.Progress.ProgressNext();
				Ac.Gui.Forms.Progress.SetComment(nn.ToString() + " / " + ss);
				string uid = mepCurve.UniqueId;

				// Gives each curve only the hangers hosted by it, matched by unique id.
				var result = hangers.Select(item => new { item, host = item.GetHost() })
					.Select(a => new { a.item, id = a.host != null ? a.host.UniqueId : "" })
					.Where(a => a.id == uid)
					.Select(a => a.item).ToList();
				RotateRound(wall, mepCurve, result, pickedPoint);
			}
			Ac.Gui.Forms.Progress.SetComment("");
			Ac.Gui.Forms.Progress.ProgressMargue();
			Ac.Gui.Forms.Progress.Hide();
			return Result.Succeeded;
		}

		/// <summary>
		///  Processing single picked element
		/// </summary>
		public Result ProceedPick()
		{
			// Any pre-selection is handled as a batch. Otherwise the pick loop below repeats until
			// ESC at either prompt.
			List<Element> els = ElementInfoCS.GetElementsSelected(_commandData);
			if (els != null && els.Count > 0)
			{
				return ProceedBatch(els);
			}

			try
			{
				for (; ; )
				{
					List<FamilyInstance> hangers = new List<FamilyInstance>();
					Wall wall = null;
					MEPCurve mepCurve = null;
					ISelectionFilter contextFilter = new ConnectionRotatedFilter();

					string message = ml.GetString(HangersMessages.message001) + ". " + ml.GetString(HangersMessages.messageESC2Finish) + ".";
					Element element1 = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, contextFilter, message, true);

					if (element1 == null) return Result.Succeeded;

					FamilyInstance fi = element1 as FamilyInstance;
					if (fi != null)
					{
						hangers.Add(fi);

						List<MEPCurve> mepCurves = new List<MEPCurve>();

						GetMepCurves(ref mepCurves, hangers);
						// A picked hanger gets a curve only when exactly one host curve is found.
						if (mepCurves.Count == 1) mepCurve = mepCurves[0];

					}


					MEPCurve mc1 = element1 as MEPCurve;
					if (mc1 != null)
					{
						mepCurve = mc1;

						List<FamilyInstance> hangers2 = new List<FamilyInstance>();

						// A picked curve brings all hangers hosted on it.
						GetHangers(ref hangers2, mc1);
						foreach (FamilyInstance fi3 in hangers2)
						{
							hangers.Add(fi3);
						}
					}

					ISelectionFilter contextFilter2 = new SelectionCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);

					message = ml.GetString(HangersMessages.messageSelectWall) + ". " + ml.GetString(HangersMessages.messageESC2Finish) + ".";

					XYZ pickedPoint = null;

					Element element2 = SelectionUtils.PromptUserToSelectInModel(_commandData, ObjectType.Element, contextFilter2, message, out pickedPoint, true);

					if (element2 == null) return Result.Succeeded;

					wall = element2 as Wall;

					// Processing of the case when hangers are to be rotated
					RotateRound(wall, mepCurve, hangers, pickedPoint);
					// Refreshes the view so the moved hangers are visible before the next pick. An
					// exception logs and ends the loop with Succeeded.
					DocumentManager.RegenerateWithRefreshActiveView(_commandData);

				}
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" ProceedPick()  ", e);
			}


			return Result.Succeeded;
		}


		/// <summary>
		/// Получает направление подвеса
		/// </summary>
		/// <param name="familyInstance"></param>
		/// <returns></returns>
		private XYZ GetOrientation(FamilyInstance familyInstance)
		{
			// Returns the vector from the hanger location to its projection on the host curve. If
			// "Connection Rotated" is an angle parameter, the location is first rotated about the
			// reversed curve vector by that value. Missing location, host or curve returns null.
			try
			{
				Document doc = familyInstance.Document;
				XYZ operativePoint = familyInstance.GetLocationPointPoint();

				if (operativePoint == null) return null;

				XYZ operativePoint2 = operativePoint.XYZDuplicate();

				Element vh = familyInstance.Host;
				if (vh == null)
				{
					return null;
				}
				//ищем линию воздуховода
				Curve lv = vh.GetLocationCurveCurve();
				if (lv == null) return null;

				XYZ pp = lv.GetPointProjected(operativePoint);
				if (pp == null) return null;

				bool ok = false;

				var parameter0 = familyInstance.GetParameter_InstanceOrType(ConnectionRotated_ParameterName, ref ok);
				if (parameter0 != null && parameter0.StorageType == StorageType.Double && parameter0.Definition.ParameterType == ParameterType.Angle)
				{
					double v = parameter0.AsDouble();
					XYZ lcVector = lv.GetVectorOfCurve() * (-1);
					operativePoint2 = operativePoint.GetPointRotated(pp, lcVector, v);
				}

				return operativePoint2.GetVector(pp);
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return null;

		}

		/// <summary>
		/// Изменение направления подвеса к оси воздуховода(_horizontal)
		/// </summary>
		/// <param name="familyInstance"></param>
		/// <param name="wall"></param>
		/// <returns></returns>
		public bool ProceedHorizontal(FamilyInstance familyInstance, Element wall)
		{
			// Returns false when there is no location, no curve on the host, or no wall hit along
			// the facing, and also on an exception. Otherwise it returns true, even if
			// SetDistanceTo failed quietly.
			try
			{

				Document doc = familyInstance.Document;
				XYZ operativePoint = familyInstance.GetLocationPointPoint();

				if (operativePoint == null) return false;

				XYZ operativePoint2 = operativePoint.XYZDuplicate();
				XYZ pointOnLocationLine = null;
				Element vh = familyInstance.Host;

				if (vh != null)
				{
					//ищем линию воздуховода
					Curve lv = vh.GetLocationCurveCurve();
					if (lv == null) return false;

					// Unhosted hangers use their own location as the axis point.
					pointOnLocationLine = lv.GetPointProjected(operativePoint);

				}
				else pointOnLocationLine = operativePoint2;

				if (pointOnLocationLine == null) return false;

				RotatedFamilyAndConnection rfac = new RotatedFamilyAndConnection(familyInstance);
				Line slopedLine = _commandData.Application.Application.Create.NewLineUnbound(operativePoint, familyInstance.FacingOrientation);
				List<Face> facesOfWall = null;
				//Находим точки пересечения линии с кронштейном стены
				List<XYZ> intersectionsOfWall = slopedLine.GetIntersections(wall, ref facesOfWall);
				//выбираем ближайшую к точке крепления
				var s1 = intersectionsOfWall
				.Select(point => new { item = point, dist = pointOnLocationLine.DistanceTo(point) })
				.OrderBy(a => a.dist)
				.Select(a => a.item);

				var f1 = s1.FirstOrDefault();

				if (f1 == null) return false;

				XYZ connectionPoint = s1.FirstOrDefault();

				XYZ connectionLine = operativePoint.GetVector(connectionPoint);

				double ang = connectionLine.AngleTo(familyInstance.FacingOrientation);



				bool ok = false;
				Parameter parameter1 = familyInstance.GetParameter_InstanceOrType(ConnectionRotated_ParameterName, ref ok);
				// The connector is turned toward the wall only when "Connection Rotated" is an
				// angle parameter. The wall distance is written either way.
				if (parameter1 != null && parameter1.StorageType == StorageType.Double && parameter1.Definition.ParameterType == ParameterType.Angle)
				{
					rfac.PointConnectorToDirection(connectionLine);
				}
				SetDistanceTo(wall, connectionLine, familyInstance, pointOnLocationLine);
				return true;
			}
			catch (Exception e)
			{
				DebugUtilities.WriteLine(" aaaa  ", e);
			}
			return false;
		}
	}

}
