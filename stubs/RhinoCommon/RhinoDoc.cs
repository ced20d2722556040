// Part of the stand-in for the Rhino host program (not rebuilt: a plain stand-in that lets the plug-in run).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
    }

    // An in-memory document; the last one created or opened is the active one.
    public class RhinoDoc : IDisposable
    {
        public static RhinoDoc ActiveDoc { get; private set; }
        public static event EventHandler<DocumentEventArgs> CloseDocument;

        RhinoDoc() { ActiveDoc = this; }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public ViewTable Views { get; } = new ViewTable();
        public NamedConstructionPlaneTable NamedConstructionPlanes { get; } = new NamedConstructionPlaneTable();
        public LayerTable Layers { get; } = new LayerTable();
        public ObjectTable Objects { get; } = new ObjectTable();

        /// <summary>
        /// The template file name is ignored here and the new document always starts empty, whereas
        /// Rhino builds it from the named template.
        /// </summary>
        public static RhinoDoc Create(string modelTemplateFileName) => new RhinoDoc();

        // Reads a file written by SaveAs: the plug-ins' document data.
        public static RhinoDoc Open(string filePath, out bool wasAlreadyOpen)
        {
            wasAlreadyOpen = false;
            using (BinaryArchiveFile file = new BinaryArchiveFile(filePath, BinaryArchiveMode.Read))
            {
                if (!file.Open())
                    return null;
                RhinoDoc doc = new RhinoDoc();
                PlugIn.ReadAll(doc, file.Reader);
                return doc;
            }
        }

        public bool SaveAs(string path)
        {
            using (BinaryArchiveFile file = new BinaryArchiveFile(path, BinaryArchiveMode.Write))
            {
                if (!file.Open())
                    return false;
                PlugIn.WriteAll(this, file.Writer);
                return true;
            }
        }

        /// <summary>
        /// Rhino chooses an importer by the file's extension. This stub asks each import plug-in in
        /// turn, takes the first non-null answer, and gives false if there is none.
        /// </summary>
        public bool Import(string path) =>
            PlugIn.Registered.OfType<FileImportPlugIn>().Select(p => p.Import(path, this)).FirstOrDefault(r => r != null) ?? false;

        public void Dispose()
        {
            CloseDocument?.Invoke(this, new DocumentEventArgs(this));
            if (ActiveDoc == this)
                ActiveDoc = null;
        }
    }
}

namespace Rhino.DocObjects
{
    public class ObjectEnumeratorSettings
    {
        public bool IncludeLights { get; set; }
        public bool IncludeGrips { get; set; }
        public bool HiddenObjects { get; set; } = true;
    }

    public class RhinoObject
    {
        bool mSelected;

        internal RhinoObject(GeometryBase geometry) { Geometry = geometry; }

        public Guid Id { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
        public GeometryBase Geometry { get; }
        public bool IsHidden => Attributes.Mode == ObjectMode.Hidden;

        // Hidden objects cannot be selected.
        public int Select(bool on)
        {
            mSelected = on && !IsHidden;
            return mSelected ? 1 : 0;
        }

        /// <summary>
        /// checkSubObjects is ignored in this stub, and only 0 or 1 comes back.
        /// </summary>
        public int IsSelected(bool checkSubObjects) => mSelected ? 1 : 0;
    }

    public class PointObject : RhinoObject
    {
        internal PointObject(Point point) : base(point) { }
        public Point PointGeometry => (Point)Geometry;
    }

    public class CurveObject : RhinoObject
    {
        internal CurveObject(Curve curve) : base(curve) { }
        public Curve CurveGeometry => (Curve)Geometry;
    }

    public class BrepObject : RhinoObject
    {
        internal BrepObject(Brep brep) : base(brep) { }
        public Brep BrepGeometry => (Brep)Geometry;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ViewTable
    {
        /// <summary>
        /// An empty body: Rhino redraws its viewports, but here nothing happens.
        /// </summary>
        public void Redraw() { }
    }

    public class NamedConstructionPlaneTable
    {
        readonly List<ConstructionPlane> mPlanes = new List<ConstructionPlane>();

        public ConstructionPlane this[int index] => mPlanes[index];
        public int Find(string name) => mPlanes.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        public int Add(string name, Plane plane)
        {
            mPlanes.Add(new ConstructionPlane { Name = name, Plane = plane });
            return mPlanes.Count - 1;
        }
    }

    public class LayerTable : IEnumerable<Layer>
    {
        readonly List<Layer> mLayers = new List<Layer>();

        public int Count => mLayers.Count;
        public Layer this[int index] => mLayers[index];
        public Layer FindName(string layerName) => mLayers.Find(l => string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));

        // The table keeps the layer itself; a sibling with the same name refuses it.
        public int Add(Layer layer)
        {
            if (mLayers.Any(l => l.ParentLayerId == layer.ParentLayerId && string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase)))
                return -1;
            layer.Index = mLayers.Count;
            if (layer.Id == Guid.Empty)
                layer.Id = Guid.NewGuid();
            mLayers.Add(layer);
            return layer.Index;
        }

        public bool Modify(Layer newSettings, int layerIndex, bool quiet)
        {
            Layer layer = mLayers[layerIndex];
            if (layer != newSettings)
            {
                layer.CopyAttributesFrom(newSettings);
                layer.Name = newSettings.Name;
                layer.ParentLayerId = newSettings.ParentLayerId;
            }
            return true;
        }

        public IEnumerator<Layer> GetEnumerator() => mLayers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly List<RhinoObject> mObjects = new List<RhinoObject>();

        public int Count => mObjects.Count;
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new PointObject(new Point(point)), attributes);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(new CurveObject(curve.DuplicateCurve()), attributes);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(new BrepObject(brep.DuplicateBrep()), attributes);

        Guid Add(RhinoObject obj, ObjectAttributes attributes)
        {
            obj.Attributes = attributes?.Duplicate() ?? new ObjectAttributes();
            obj.Attributes.ObjectId = obj.Id = Guid.NewGuid();
            mObjects.Add(obj);
            return obj.Id;
        }

        public RhinoObject Find(Guid objectId) => mObjects.Find(o => o.Id == objectId);
        public bool Select(Guid objectId) => Find(objectId)?.Select(true) == 1;
        public bool Show(Guid objectId, bool ignoreLayerMode) => Find(objectId) is RhinoObject o && Show(o, ignoreLayerMode);
        public bool Hide(Guid objectId, bool ignoreLayerMode) => Find(objectId) is RhinoObject o && Hide(o, ignoreLayerMode);

        /// <summary>
        /// ignoreLayerMode is ignored in this stub, so the object's mode is set whatever its
        /// layer's state.
        /// </summary>
        public bool Show(RhinoObject obj, bool ignoreLayerMode)
        {
            obj.Attributes.Mode = ObjectMode.Normal;
            return true;
        }

        public bool Hide(RhinoObject obj, bool ignoreLayerMode)
        {
            obj.Select(false);
            obj.Attributes.Mode = ObjectMode.Hidden;
            return true;
        }

        public int UnselectAll()
        {
            List<RhinoObject> selected = GetSelectedObjects(false, false).ToList();
            selected.ForEach(o => o.Select(false));
            return selected.Count;
        }

        /// <summary>
        /// Only HiddenObjects is honoured in this stub; the other enumerator settings change
        /// nothing.
        /// </summary>
        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings) => mObjects.Where(o => settings.HiddenObjects || !o.IsHidden).ToList();
        /// <summary>
        /// includeLights and includeGrips are ignored here, so any selected object comes back.
        /// </summary>
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => mObjects.Where(o => o.IsSelected(false) > 0).ToList();
        public IEnumerator<RhinoObject> GetEnumerator() => mObjects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
