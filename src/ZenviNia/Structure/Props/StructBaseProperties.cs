/*
 * Holds beam section properties in metres, either read from the section catalogue or derived from
 * a shape's dimensions. Each derived class computes Area, Iyy, Izz and J in its constructor from
 * the dimensions it stores. It also overrides ShapeId and Dims, so a section record can be written
 * with the shape's own dimension line. Parse looks a name up across the catalogue's regions and
 * families, and falls back to properties that carry only the title.
 */
using System;
using System.Xml.Serialization;

using ZenviNia.SectionCatalogue;

namespace ZenviNia.Structure.Props
{
    // Section values in metres. Public and settable so the catalogue file can be read with XmlSerializer.
    public class StructBaseProperties
    {
        /// <summary>
        /// Shared by all instances; it is built on the first Parse and reused by every later call.
        /// </summary>
        static StructCatalogueCollection mCatalogue;

        /// <summary>
        /// Each of these properties maps to an XML attribute of the same name when the catalogue is
        /// deserialised.
        /// </summary>
        [XmlAttribute] public string Title { get; set; }
        [XmlAttribute] public double Area { get; set; }
        [XmlAttribute] public double Iyy { get; set; }
        [XmlAttribute] public double Izz { get; set; }
        [XmlAttribute] public double J { get; set; }
        [XmlAttribute] public double ShearAreaY { get; set; }
        [XmlAttribute] public double ShearAreaZ { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; the shape constructors below
        /// also run it implicitly before they set their own values.
        /// </summary>
        public StructBaseProperties()
        {
        }
        public StructBaseProperties(string title, double area, double iyy, double izz, double j, double shearAreaY, double shearAreaZ)
        {
            Title = title;
            Area = area;
            Iyy = iyy;
            Izz = izz;
            J = j;
            ShearAreaY = shearAreaY;
            ShearAreaZ = shearAreaZ;
        }

        // Shape id and dimension line of a section record, in the order the reader takes them.
        internal virtual int ShapeId => 20117;
        /// <summary>
        /// A catalogue or plain section has no shape dimensions, so its line carries these six
        /// values directly.
        /// </summary>
        internal virtual object[] Dims => new object[] { Area, ShearAreaY, ShearAreaZ, J, Iyy, Izz };

        // The catalogue section with this title, else properties holding only the name.
        public static StructBaseProperties Parse(string name)
        {
            if (mCatalogue == null)
                mCatalogue = new StructCatalogueCollection();
            // Regions and then families are searched in dictionary enumeration order, and the
            // first section with that title wins; a name found in no family gets zero for every
            // value.
            foreach (StructRegCollection region in mCatalogue.mRegCollections.Values)
                foreach (StructPropCollection family in region.profileList.Values)
                    if (family.mSectLib.TryGetValue(name, out StructBaseProperties props))
                        return props;
            return new StructBaseProperties { Title = name };
        }
    }

    // Thin-walled rectangular hollow section.
    public class StructRHSProperties : StructBaseProperties
    {
        public double Depth, Width, WebThickness, FlangeThickness;

        public StructRHSProperties(string title, double depth, double width, double webThickness, double flangeThickness)
        {
            Title = title;
            Depth = depth;
            Width = width;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // bi and di are the inner void's width and depth; for example, 0.2 deep, 0.1 wide and
            // 0.01 walls give bi 0.08, di 0.18 and Area 0.02 - 0.0144 = 0.0056.
            double bi = width - 2 * webThickness, di = depth - 2 * flangeThickness;
            Area = width * depth - bi * di;
            Iyy = (width * Math.Pow(depth, 3) - bi * Math.Pow(di, 3)) / 12;
            Izz = (depth * Math.Pow(width, 3) - di * Math.Pow(bi, 3)) / 12;
            // Bredt: 4 Am^2 / (sum of wall length / thickness) on the wall centre lines.
            double bm = width - webThickness, dm = depth - flangeThickness;
            // Multiplying 4 (bm dm)^2 / (2 bm / flange + 2 dm / web) through by both thicknesses
            // gives this form, with bm along the flanges and dm along the webs.
            J = 2 * webThickness * flangeThickness * bm * bm * dm * dm / (bm * webThickness + dm * flangeThickness);
        }
        internal override int ShapeId => 19139;
        internal override object[] Dims => new object[] { Depth, WebThickness, Width, FlangeThickness };
    }

    // Doubly symmetric I section; the root fillets add to the area only.
    public class StructIProperties : StructBaseProperties
    {
        public double Depth, Width, WebThickness, FlangeThickness, RootRadius;

        public StructIProperties(string title, double depth, double width, double webThickness, double flangeThickness, double rootRadius)
        {
            Title = title;
            Depth = depth;
            Width = width;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            RootRadius = rootRadius;
            double dw = depth - 2 * flangeThickness;
            // Each of the four fillets fills a square of side r less a quarter circle, r^2 (1 -
            // pi/4), so together they add (4 - pi) r^2.
            Area = 2 * width * flangeThickness + dw * webThickness + (4 - Math.PI) * rootRadius * rootRadius;
            // Strong axis: the full-depth rectangle less the two voids beside the web, which
            // together are (width - web) wide and dw deep.
            Iyy = (width * Math.Pow(depth, 3) - (width - webThickness) * Math.Pow(dw, 3)) / 12;
            Izz = (2 * flangeThickness * Math.Pow(width, 3) + dw * Math.Pow(webThickness, 3)) / 12;
            // Open thin-walled sum of b t^3 / 3: the two flanges plus the web, measured between
            // the flange centre lines.
            J = (2 * width * Math.Pow(flangeThickness, 3) + (depth - flangeThickness) * Math.Pow(webThickness, 3)) / 3;
        }
        internal override int ShapeId => 20372;
        internal override object[] Dims => new object[] { Depth, WebThickness, Width, FlangeThickness };
    }

    // Circular hollow section. The reader passes the diameter less the wall thickness (the mean diameter).
    public class StructCHSProperties : StructBaseProperties
    {
        public double Diameter, MeanDiameter;

        public StructCHSProperties(string title, double diameter, double meanDiameter)
        {
            Title = title;
            Diameter = diameter;
            MeanDiameter = meanDiameter;
            // inner is the bore; a diameter of 0.1 with a mean diameter of 0.095 gives 0.09, which
            // is a 0.005 wall.
            double inner = 2 * meanDiameter - diameter;
            Area = Math.PI / 4 * (diameter * diameter - inner * inner);
            Iyy = Izz = Math.PI / 64 * (Math.Pow(diameter, 4) - Math.Pow(inner, 4));
            // Polar moment of a circular tube, equal to Iyy + Izz.
            J = 2 * Iyy;
        }
        internal override int ShapeId => 20421;
        /// <summary>
        /// The third value is the wall thickness, 0.005 in the example above.
        /// </summary>
        internal override object[] Dims => new object[] { Diameter, 0.0, Diameter - MeanDiameter };
    }

    // Solid circular section.
    public class StructCircProperties : StructBaseProperties
    {
        public double Diameter;

        public StructCircProperties(string title, double diameter)
        {
            Title = title;
            Diameter = diameter;
            Area = Math.PI / 4 * diameter * diameter;
            Iyy = Izz = Math.PI / 64 * Math.Pow(diameter, 4);
            J = 2 * Iyy;
        }
        internal override int ShapeId => 20155;
        internal override object[] Dims => new object[] { Diameter };
    }

    // Solid rectangular section.
    public class StructRectProperties : StructBaseProperties
    {
        public double Depth, Width;

        public StructRectProperties(string title, double depth, double width)
        {
            Title = title;
            Depth = depth;
            Width = width;
            Area = depth * width;
            Iyy = width * Math.Pow(depth, 3) / 12;
            Izz = depth * Math.Pow(width, 3) / 12;
            // Roark: a c^3 (1/3 - 0.21 c/a (1 - c^4 / 12 a^4)), a the longer side.
            double a = Math.Max(depth, width), c = Math.Min(depth, width);
            // For 0.2 by 0.1: c/a = 0.5 and the bracket is 1/3 - 0.105 x 0.9948 ≈ 0.2289, so J ≈
            // 0.2 x 0.001 x 0.2289 ≈ 4.58e-5.
            J = a * Math.Pow(c, 3) * (1.0 / 3 - 0.21 * c / a * (1 - Math.Pow(c / a, 4) / 12));
        }
        internal override int ShapeId => 20141;
        internal override object[] Dims => new object[] { Depth, 0.0, Width };
    }
}
