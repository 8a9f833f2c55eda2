/*
 * Holds what is known about one selected Revit element: its id, insertion point, host element,
 * facing and hand orientation vectors, and rotation angle. Every value can be read and replaced
 * through a public property, with no checks. The short constructor sets only the id, point and
 * host, while the long one sets all six values.
 */
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Forms
{
	public class SelectedElementsInfo
	{
		private ElementId _id;
		private XYZ _insertionPoint;
		private Element _host;
		private XYZ _facingOrientation;
		private XYZ _handOrientation;
		private double _rotation;

		public XYZ HandOrientation
		{
			get { return _handOrientation; }
			set { _handOrientation = value; }
		}

		public XYZ FacingOrientation
		{
			get { return _facingOrientation; }
			set { _facingOrientation = value; }
		}


		/// <summary>
		/// Возвращает или устанавливает угол поворота элемента
		/// </summary>
		public double Rotation
		{
			get { return _rotation; }
			set { _rotation = value; }
		}

		public Element Host
		{
			get { return _host; }
			set { _host = value; }
		}

		/// <summary>
		/// Leaves FacingOrientation and HandOrientation null and Rotation at 0 until they are
		/// assigned through their properties.
		/// </summary>
		public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host)
		{
			_id = id;
			_insertionPoint = insertionPoint;
			_host = host;
		}

		/// <summary>
		/// Callers must pass the arguments in this order: facing, then rotation, with the hand
		/// orientation last.
		/// </summary>
		public SelectedElementsInfo(ElementId id, XYZ insertionPoint, Element host, XYZ facing, double rotation,
			XYZ handOrientation)
		{
			_id = id;
			_insertionPoint = insertionPoint;
			_host = host;
			_facingOrientation = facing;
			_rotation = rotation;
			_handOrientation = handOrientation;
		}

		/// <summary>
		/// Возвращает или устанавливает координаты точки вставки елемента 
		/// </summary>
		public XYZ InsertionPoint
		{
			get { return this._insertionPoint; }
			set { this._insertionPoint = value; }
		}

		/// <summary>
		/// Возвращает или устанавливает id выбранного элемента
		/// </summary>
		public ElementId Id
		{
			get { return this._id; }
			set { this._id = value; }
		}
	}
}
