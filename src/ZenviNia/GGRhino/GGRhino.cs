using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ZenviNia.GGRhino
{
    static class GGRhino
    {
        internal static Transform mXformToCAD = Transform.Identity;

        /// <summary>
        /// The layer named name under parent (top level when parent is null), added when missing and
        /// create is true, else null. Names match ignoring case, as Rhino's do.
        /// </summary>
        internal static Layer findLayer(string name, Layer parent, bool create)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            Guid parentId = parent == null ? Guid.Empty : parent.Id;
            Layer layer = doc.Layers.FirstOrDefault(l => l.ParentLayerId == parentId && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
            if (layer != null || !create)
                return layer;
            return doc.Layers[doc.Layers.Add(new Layer { Name = name, ParentLayerId = parentId })];
        }

        /// <summary>
        /// Colours root's child layers along the hue ramp from hueStart to hueEnd (0 to 1 is the full
        /// circle); with nested set their sub-layers get the same ramp.
        /// </summary>
        internal static void contourSubLayers(Layer root, bool nested, int hueStart, int hueEnd)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            Layer[] children = doc.Layers.Where(l => l.ParentLayerId == root.Id).ToArray();
            for (int i = 0; i < children.Length; i++)
            {
                double hue = hueStart + (hueEnd - hueStart) * (double)i / children.Length;
                children[i].Color = new Rhino.Display.ColorHSV(hue - Math.Floor(hue), 1, 1).ToArgbColor();
                doc.Layers.Modify(children[i], children[i].Index, true);
                if (nested)
                    contourSubLayers(children[i], true, hueStart, hueEnd);
            }
        }
    }
}
