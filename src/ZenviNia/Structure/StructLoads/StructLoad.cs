using Rhino.Geometry;

using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLoads
{
    public enum DIRECTION { X, Y, Z, XX, YY, ZZ }
    public enum AxisReference { Global, Local }

    // A load of one load case (Case = the case number). ToString gives the load line InterpretedInput reads.
    public class StructLoad : StructObj
    {
        public int Case { get; set; }

        internal virtual void CreateIfc(IfcStructuralAnalysisModel sam, IfcStructuralLoadGroup group)
        {
        }
    }

    // Gravity factors in g; written in m/s2 with Y and Z as the reader swaps them (Z, -Y as for nodes).
    public class StructLoadGravity : StructLoad
    {
        public StructLoadGravity(string name, int loadCase, Vector3d gravity)
        {
            Name = name;
            Case = loadCase;
            Gravity = gravity;
        }

        public string Name { get; set; }
        public Vector3d Gravity { get; set; }

        public override string ToString()
        {
            return record(StringTable.Get(28883), Gravity.X * 9.81, Gravity.Z * 9.81, (0 - Gravity.Y) * 9.81);
        }
    }

    public class StructLoadNode : StructLoad
    {
        // third: always 0 from the reader, not used.
        public StructLoadNode(int node, int loadCase, int third, Vector3d force, Vector3d moment)
        {
            Node = node;
            Case = loadCase;
            Force = force;
            Moment = moment;
        }

        public int Node { get; set; }
        public Vector3d Force { get; set; }
        public Vector3d Moment { get; set; }

        internal override void CreateIfc(IfcStructuralAnalysisModel sam, IfcStructuralLoadGroup group)
        {
            new IfcStructuralPointAction(group, Data.Nodes[Node].mIfcConnection, new IfcStructuralLoadSingleForce(sam.Database, Number.ToString(), Force, Moment), true);
        }

        public override string ToString()
        {
            return record(StringTable.Get(30088), Node, Force.X, Force.Z, 0 - Force.Y, Moment.X, Moment.Z, 0 - Moment.Y);
        }
    }

    // Temperature on an element: a constant part or a gradient across local y or z.
    public class StructLoadBeamTemp : StructLoad
    {
        public enum TYPE { CONS, DY, DZ }

        public StructLoadBeamTemp(string beam, int loadCase, TYPE type, double temperature)
        {
            Beam = beam;
            Case = loadCase;
            Type = type;
            Temperature = temperature;
        }

        public string Beam { get; set; }
        public TYPE Type { get; set; }
        public double Temperature { get; set; }

        double part(TYPE type) => Type == type ? Temperature : 0.0;

        internal override void CreateIfc(IfcStructuralAnalysisModel sam, IfcStructuralLoadGroup group)
        {
            new IfcStructuralLinearAction(group, Data.Elements[int.Parse(Beam)].mIfcMember, new IfcStructuralLoadTemperature(sam.Database, Number.ToString(), part(TYPE.CONS), part(TYPE.DY), part(TYPE.DZ)), false);
        }

        public override string ToString()
        {
            return record(StringTable.Get(30490), Beam, StringTable.Get(30474), part(TYPE.CONS), part(TYPE.DY), part(TYPE.DZ));
        }
    }

    // Base of the element loads along one DIRECTION: a force for X, Y, Z, a moment for XX, YY, ZZ.
    public abstract class StructLoadBeamDirected : StructLoad
    {
        // Any field other than the local marker reads as global; this one is written for global axes.
        const string GLOBAL = "G";
        // Any field other than Get(30029) keeps the positions as they are.
        protected const string POSITIONS = "+";

        protected StructLoadBeamDirected(string beam, int loadCase, AxisReference axis, bool projected, DIRECTION direction, double load)
        {
            Beam = beam;
            Case = loadCase;
            Axis = axis;
            Projected = projected;
            Direction = direction;
            Load = load;
        }

        public string Beam { get; set; }
        public AxisReference Axis { get; set; }
        public bool Projected { get; set; }
        public DIRECTION Direction { get; set; }
        public double Load { get; set; }

        // Keyword, element, kind, direction and axis fields of the load line.
        protected string head(int kind)
        {
            return record(StringTable.Get(30490), Beam, StringTable.Get(kind), Direction.ToString(), Axis == AxisReference.Local ? StringTable.Get(30624) : GLOBAL);
        }
        protected IfcStructuralCurveMember member => Data.Elements[int.Parse(Beam)].mIfcMember;
        protected Vector3d force => Direction < DIRECTION.XX ? along() : Vector3d.Zero;
        protected Vector3d moment => Direction < DIRECTION.XX ? Vector3d.Zero : along();
        Vector3d along()
        {
            int i = (int)Direction % 3;
            return new Vector3d(i == 0 ? Load : 0, i == 1 ? Load : 0, i == 2 ? Load : 0);
        }
    }

    // Uniform load over the whole element.
    public class StructLoadBeamUDL : StructLoadBeamDirected
    {
        public StructLoadBeamUDL(string beam, int loadCase, AxisReference axis, bool projected, DIRECTION direction, double load)
            : base(beam, loadCase, axis, projected, direction, load)
        {
        }

        internal override void CreateIfc(IfcStructuralAnalysisModel sam, IfcStructuralLoadGroup group)
        {
            new IfcStructuralLinearAction(group, member, new IfcStructuralLoadLinearForce(sam.Database, Number.ToString(), force, moment), Axis == AxisReference.Global);
        }

        public override string ToString()
        {
            return head(30645) + " " + record(Load);
        }
    }

    // Concentrated load at Position along the element.
    public class StructLoadBeamPoint : StructLoadBeamDirected
    {
        public StructLoadBeamPoint(string beam, int loadCase, AxisReference axis, bool projected, DIRECTION direction, double position, double load)
            : base(beam, loadCase, axis, projected, direction, load)
        {
            Position = position;
        }

        public double Position { get; set; }

        internal override void CreateIfc(IfcStructuralAnalysisModel sam, IfcStructuralLoadGroup group)
        {
            new IfcStructuralPointAction(group, member, new IfcStructuralLoadSingleForce(sam.Database, Number.ToString(), force, moment), Axis == AxisReference.Global);
        }

        public override string ToString()
        {
            return head(30049) + " " + record(POSITIONS, Load, Position);
        }
    }

    // Linearly varying load from Load at Start to LoadEnd at End (no IFC entity).
    public class StructLoadBeamTrapezoidal : StructLoadBeamDirected
    {
        public StructLoadBeamTrapezoidal(string beam, int loadCase, AxisReference axis, bool projected, DIRECTION direction, double start, double load, double end, double loadEnd)
            : base(beam, loadCase, axis, projected, direction, load)
        {
            Start = start;
            End = end;
            LoadEnd = loadEnd;
        }

        public double Start { get; set; }
        public double End { get; set; }
        public double LoadEnd { get; set; }

        public override string ToString()
        {
            return head(30141) + " " + record(POSITIONS, Load, Start, LoadEnd, End);
        }
    }
}
