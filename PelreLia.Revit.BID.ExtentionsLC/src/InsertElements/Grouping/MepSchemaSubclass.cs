/*
 * Holds the state of one MEP schema member: X and Y grid cell indexes (both -1 until set), a lock
 * flag, virtual grid info, locked-group extend info and a public group-to-group binding. Every
 * property is a plain get/set over its field, with no checks. The parameterised constructor sets
 * all five fields in one call and leaves grid and extend info null unless they are passed.
 */
using Autodesk.Revit.DB;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Schemas;
using PelreLia.Revit.BID.ExtentionsLC.InsertElements.VirtualGrid.Binding;

namespace PelreLia.Revit.BID.ExtentionsLC.InsertElements.Grouping
{
	public class MepSchemaSubclass
	{

		//xindex
		private int _xIndex = -1;

		//yindex
		private int _yIndex = -1;

		/// <summary>
		/// I took dirty solution, as no one else wanted to work in this direction
		/// </summary>
		public GroupToGroupBinding binding;

		private bool _locked;

		private VirtualGridInfo _gridInfo;

		private LockedGroupExtendInfo _extendInfo;

		public LockedGroupExtendInfo ExtendInfo
		{
			get { return _extendInfo; }
			set { _extendInfo = value; }
		}

		public VirtualGridInfo GridInfo
		{
			get { return _gridInfo; }
			set { _gridInfo = value; }
		}

		public int XIndex
		{
			get { return _xIndex; }
			set { _xIndex = value; }
		}

		public int YIndex
		{
			get { return _yIndex; }
			set { _yIndex = value; }
		}

		public bool Locked
		{
			get { return _locked; }
			set { _locked = value; }
		}

		public MepSchemaSubclass()
		{
		}

		/// <summary>
		/// x and y are stored exactly as given, with no range check, so a negative index is kept
		/// the same way as the -1 that a parameterless instance holds.
		/// </summary>
		public MepSchemaSubclass(int x, int y, bool locked = false, VirtualGridInfo gridInfo = null, LockedGroupExtendInfo extendInfo = null)
		{
			this._xIndex = x;
			_yIndex = y;
			_locked = locked;
			_gridInfo = gridInfo;
			_extendInfo = extendInfo;
		}
	}
}
