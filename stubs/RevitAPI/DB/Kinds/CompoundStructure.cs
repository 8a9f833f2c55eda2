// Stand-in for the host's API (Revit), written from the add-in's calls: layered structure of wall/floor/roof types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum MaterialFunctionAssignment { None = 0, Structure = 1, Substrate = 2, Insulation = 3, Finish1 = 4, Finish2 = 5, Membrane = 6, StructuralDeck = 7 }

    public enum ShellLayerType { Exterior = 0, Interior = 1 }

    /// <summary>One layer: width, function and material; LayerId is its index in the structure.</summary>
    public class CompoundStructureLayer
    {
        public CompoundStructureLayer() : this(0.0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) { }

        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId ?? ElementId.InvalidElementId;
        }

        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }
        public int LayerId { get; internal set; }

        internal CompoundStructureLayer Copy()
        {
            return new CompoundStructureLayer(Width, Function, MaterialId) { LayerId = LayerId };
        }
    }

    /// <summary>Ordered layers from exterior to interior, with the core between two indices.</summary>
    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> _layers = new List<CompoundStructureLayer>();
        private readonly HashSet<WallSweepType> _sweeps = new HashSet<WallSweepType>();
        private int _firstCore;
        private int _lastCore;

        internal CompoundStructure() { }

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers)
        {
            CompoundStructure cs = new CompoundStructure();
            cs.SetLayers(layers);
            return cs;
        }

        public int LayerCount { get { return _layers.Count; } }

        public IList<CompoundStructureLayer> GetLayers()
        {
            return _layers.Select(l => l.Copy()).ToList();
        }

        public void SetLayers(IList<CompoundStructureLayer> layers)
        {
            _layers.Clear();
            foreach (CompoundStructureLayer l in layers)
            {
                _layers.Add(l.Copy());
            }
            Renumber();
            // The core is the span of structural layers, or all layers when there is none.
            int first = _layers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure);
            int last = _layers.FindLastIndex(l => l.Function == MaterialFunctionAssignment.Structure);
            SetCore(first < 0 ? 0 : first, last < 0 ? _layers.Count - 1 : last);
        }

        internal void SetCore(int first, int last)
        {
            _firstCore = first;
            _lastCore = last;
        }

        public bool IsCoreLayer(int layerIdx)
        {
            return layerIdx >= _firstCore && layerIdx <= _lastCore && layerIdx < _layers.Count;
        }

        public double GetWidth()
        {
            return _layers.Sum(l => l.Width);
        }

        public void SetLayerWidth(int layerIdx, double width) { Layer(layerIdx).Width = width; }

        public void SetLayerFunction(int layerIdx, MaterialFunctionAssignment function) { Layer(layerIdx).Function = function; }

        public void SetMaterialId(int layerIdx, ElementId materialId) { Layer(layerIdx).MaterialId = materialId; }

        internal void AddSweep(WallSweepType type) { _sweeps.Add(type); }

        internal bool HasSweeps(WallSweepType type) { return _sweeps.Contains(type); }

        public void ClearWallSweeps(WallSweepType wallSweepType)
        {
            _sweeps.Remove(wallSweepType);
        }

        internal CompoundStructure Copy()
        {
            CompoundStructure cs = new CompoundStructure();
            foreach (CompoundStructureLayer l in _layers)
            {
                cs._layers.Add(l.Copy());
            }
            foreach (WallSweepType s in _sweeps)
            {
                cs._sweeps.Add(s);
            }
            cs._firstCore = _firstCore;
            cs._lastCore = _lastCore;
            return cs;
        }

        private CompoundStructureLayer Layer(int layerIdx)
        {
            if (layerIdx < 0 || layerIdx >= _layers.Count)
            {
                throw new ArgumentOutOfRangeException("layerIdx");
            }
            return _layers[layerIdx];
        }

        private void Renumber()
        {
            for (int i = 0; i < _layers.Count; i++)
            {
                _layers[i].LayerId = i;
            }
        }
    }
}
