// Replacement for the IFC toolkit (own code written from the project's calls): the database, the entity base
// classes and the ISO 10303-21 (STEP) writer and reader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using Rhino.Geometry;
using static ZenviNia.Ifc.BaseClassIfc;

namespace ZenviNia.Ifc
{
    public enum ModelView { Ifc4NotAssigned = 0, Ifc2x3NotAssigned = 5, Ifc2x3Coordination = 6 }

    public abstract class BaseClassIfc
    {
        public int StepId { get; }
        public DatabaseIfc Database { get; }

        internal BaseClassIfc(DatabaseIfc db)
        {
            Database = db;
            StepId = db.add(this);
        }

        internal virtual string StepName => GetType().Name.ToUpperInvariant();
        // the attributes in the schema's order, as they stand between the brackets of the entity's line
        internal abstract string StepAttributes();
        internal bool Ifc4 => Database.mView == ModelView.Ifc4NotAssigned;

        // STEP values: string, real, reference, list of references, enumeration, boolean, point coordinates
        internal static string S(string s)
        {
            if (s == null)
                return "$";
            StringBuilder sb = new StringBuilder("'");
            foreach (char c in s)
            {
                if (c == '\'')
                    sb.Append("''");
                else if (c == '\\')
                    sb.Append("\\\\");
                else if (c < 32 || c > 126)
                    sb.Append("\\X2\\").Append(((int)c).ToString("X4")).Append("\\X0\\");
                else
                    sb.Append(c);
            }
            return sb.Append('\'').ToString();
        }
        internal static string F(double d)
        {
            string s = d.ToString("R", CultureInfo.InvariantCulture);
            int e = s.IndexOf('E');
            return s.Contains(".") ? s : e < 0 ? s + "." : s.Insert(e, ".");
        }
        internal static string R(BaseClassIfc e) => e == null ? "$" : "#" + e.StepId;
        internal static string L(IEnumerable<BaseClassIfc> list) => list == null || !list.Any() ? "$" : "(" + string.Join(",", list.Select(R)) + ")";
        internal static string E(Enum e) => "." + e + ".";
        internal static string Fs(params double[] c) => string.Join(",", c.Select(F));
        internal static string P(params double[] c) => "(" + Fs(c) + ")";
    }

    // an entity of the schema that the project does not name: name and attributes only
    internal class StepEntity : BaseClassIfc
    {
        readonly string mName;
        readonly Func<string> mAttributes;

        internal StepEntity(DatabaseIfc db, string name, Func<string> attributes) : base(db)
        {
            mName = name;
            mAttributes = attributes;
        }

        internal override string StepName => mName;
        internal override string StepAttributes() => mAttributes();
    }

    public class DatabaseIfc : IEnumerable<BaseClassIfc>
    {
        public class FactoryIfc
        {
            public class OptionsIfc
            {
                public bool GenerateOwnerHistory = true;
            }
            public OptionsIfc Options { get; } = new OptionsIfc();
        }

        internal readonly ModelView mView;
        readonly List<BaseClassIfc> mEntities = new List<BaseClassIfc>();
        BaseClassIfc mOwnerHistory, mContext;
        internal readonly Dictionary<string, List<BaseClassIfc>> mProfiles = new Dictionary<string, List<BaseClassIfc>>();

        public FactoryIfc Factory { get; } = new FactoryIfc();
        public double Tolerance { get; set; } = 0.0001;
        public double ToleranceAngleRadians { get; set; } = Math.PI / 1800;

        public DatabaseIfc(ModelView view)
        {
            mView = view;
        }

        internal int add(BaseClassIfc e)
        {
            mEntities.Add(e);
            return mEntities.Count;
        }

        public IEnumerator<BaseClassIfc> GetEnumerator() => mEntities.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // helpers that create the entities which tie the named ones together
        internal BaseClassIfc Ent(string name, Func<string> attributes) => new StepEntity(this, name, attributes);
        internal BaseClassIfc Ent(string name, string attributes) => new StepEntity(this, name, () => attributes);
        internal BaseClassIfc Point(params double[] c) => Ent("IFCCARTESIANPOINT", P(c));
        internal BaseClassIfc Point(Point3d p) => Point(p.X, p.Y, p.Z);
        internal BaseClassIfc Direction(Vector3d v) => Ent("IFCDIRECTION", P(v.X, v.Y, v.Z));
        internal BaseClassIfc Axis(Point3d location, BaseClassIfc axis = null, BaseClassIfc refDirection = null) =>
            Ent("IFCAXIS2PLACEMENT3D", R(Point(location)) + "," + R(axis) + "," + R(refDirection));
        internal BaseClassIfc Placement(BaseClassIfc relativeTo, BaseClassIfc axis) => Ent("IFCLOCALPLACEMENT", R(relativeTo) + "," + R(axis));
        internal BaseClassIfc Polyline(IEnumerable<BaseClassIfc> points) => Ent("IFCPOLYLINE", L(points.ToList()));
        internal BaseClassIfc Shape(string entity, string identifier, string type, BaseClassIfc item) =>
            Ent("IFCPRODUCTDEFINITIONSHAPE", "$,$,(" + R(Ent(entity, R(context()) + "," + S(identifier) + "," + S(type) + ",(" + R(item) + ")")) + ")");
        internal BaseClassIfc Rel(string name, Func<string> attributes)
        {
            string gid = NewGlobalId();
            BaseClassIfc oh = ownerHistory();
            return Ent(name, () => S(gid) + "," + R(oh) + ",$,$," + attributes());
        }
        // a relationship whose list of related objects grows after it is created
        internal List<BaseClassIfc> RelList(string name, Func<string, string> attributes)
        {
            List<BaseClassIfc> list = new List<BaseClassIfc>();
            Rel(name, () => attributes(L(list)));
            return list;
        }

        internal BaseClassIfc ownerHistory()
        {
            if (mOwnerHistory == null && Factory.Options.GenerateOwnerHistory)
            {
                BaseClassIfc organization = Ent("IFCORGANIZATION", "$,'ZenviNia',$,$,$");
                BaseClassIfc person = Ent("IFCPERSON", "$," + S(Environment.UserName) + ",$,$,$,$,$,$");
                BaseClassIfc user = Ent("IFCPERSONANDORGANIZATION", R(person) + "," + R(organization) + ",$");
                BaseClassIfc application = Ent("IFCAPPLICATION", R(organization) + ",'1.0','ZenviNia.Ifc','ZenviNia.Ifc'");
                mOwnerHistory = Ent("IFCOWNERHISTORY", R(user) + "," + R(application) + ",$,.ADDED.,$,$,$," + DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            }
            return mOwnerHistory;
        }

        internal BaseClassIfc context() => mContext ?? (mContext = Ent("IFCGEOMETRICREPRESENTATIONCONTEXT", "$,'Model',3," + F(Tolerance) + "," + R(Axis(Point3d.Origin)) + ",$"));

        // 22 characters of the IFC base-64 alphabet for the 128 bits of a new Guid
        internal static string NewGlobalId()
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
            BigInteger n = BigInteger.Parse("0" + Guid.NewGuid().ToString("N"), NumberStyles.HexNumber);
            char[] id = new char[22];
            for (int i = 21; i >= 0; i--, n >>= 6)
                id[i] = digits[(int)(n & 63)];
            return new string(id);
        }

        public bool WriteFile(string path)
        {
            bool ifc4 = mView == ModelView.Ifc4NotAssigned;
            StringBuilder sb = new StringBuilder("ISO-10303-21;\nHEADER;\n");
            sb.Append("FILE_DESCRIPTION(('ViewDefinition [" + (mView == ModelView.Ifc2x3Coordination ? "CoordinationView" : "notYetAssigned") + "]'),'2;1');\n");
            sb.Append("FILE_NAME(" + S(Path.GetFileName(path)) + ",'" + DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + "',(''),(''),'ZenviNia.Ifc','ZenviNia.Ifc','');\n");
            sb.Append("FILE_SCHEMA(('" + (ifc4 ? "IFC4" : "IFC2X3") + "'));\nENDSEC;\nDATA;\n");
            foreach (BaseClassIfc e in mEntities)
                sb.Append('#').Append(e.StepId).Append('=').Append(e.StepName).Append('(').Append(e.StepAttributes()).Append(");\n");
            sb.Append("ENDSEC;\nEND-ISO-10303-21;\n");
            File.WriteAllText(path, sb.ToString(), Encoding.ASCII);
            return true;
        }

        // Reads the DATA section back; only the entities that the IFC import uses become objects.
        public static DatabaseIfc ParseFile(string path)
        {
            StepReader reader = new StepReader(File.ReadAllText(path));
            DatabaseIfc db = new DatabaseIfc(reader.mText.Contains("'IFC4'") ? ModelView.Ifc4NotAssigned : ModelView.Ifc2x3NotAssigned);
            db.Factory.Options.GenerateOwnerHistory = false;
            List<(int Id, string Name, List<object> Args)> lines = reader.lines();
            Dictionary<int, List<object>> args = lines.ToDictionary(l => l.Id, l => l.Args);
            Dictionary<int, BaseClassIfc> made = new Dictionary<int, BaseClassIfc>();
            List<object> at(object reference, int i) => (List<object>)args[(int)reference][i];
            BaseClassIfc get(object reference) => reference is int id && made.TryGetValue(id, out BaseClassIfc found) ? found : null;
            // Enumerating the returned database yields only the objects made in this loop,
            // numbered from 1 in file order. This differs from the library's parse, whose database
            // holds every entity of the file.
            foreach ((int id, string name, List<object> a) in lines)
            {
                BaseClassIfc e = null;
                switch (name)
                {
                    case "IFCMATERIAL": e = new IfcMaterial(db, (string)a[0]); break;
                    case "IFCSTRUCTURALANALYSISMODEL": e = new IfcStructuralAnalysisModel(db); break;
                    case "IFCSTRUCTURALCURVEMEMBER": e = new IfcStructuralCurveMember(db); break;
                    case "IFCSTRUCTURALPOINTCONNECTION":
                        // shape -> topology representation -> vertex point -> cartesian point
                        object vertex = at(at(a[6], 2)[0], 3)[0];
                        List<object> xyz = at(args[(int)vertex][0], 0);
                        e = new IfcStructuralPointConnection(db) { Point = new Point3d((double)xyz[0], (double)xyz[1], xyz.Count > 2 ? (double)xyz[2] : 0) };
                        break;
                }
                if (e is IfcRoot root)
                {
                    root.GlobalId = (string)a[0];
                    root.Name = (string)a[2];
                    root.Description = (string)a[3];
                }
                if (e != null)
                    made[id] = e;
            }
            foreach ((int id, string name, List<object> a) in lines)
            {
                if (name == "IFCRELCONNECTSSTRUCTURALMEMBER" && get(a[4]) is IfcStructuralCurveMember member)
                {
                    // the first connection in the file is the start, the second the end
                    if (member.StartConnection == null)
                        member.StartConnection = get(a[5]) as IfcStructuralPointConnection;
                    else
                        member.EndConnection = get(a[5]) as IfcStructuralPointConnection;
                }
                else if (name == "IFCRELASSOCIATESMATERIAL" || name == "IFCRELASSOCIATESPROFILEPROPERTIES")
                {
                    foreach (IfcStructuralCurveMember m in ((List<object>)a[4]).Select(get).OfType<IfcStructuralCurveMember>())
                    {
                        if (name == "IFCRELASSOCIATESMATERIAL")
                            m.Material = get(a[5]) as IfcMaterial;
                        else
                            m.ProfileName = (string)args[(int)a[5]][0];
                    }
                }
            }
            return db;
        }

        // STEP tokens: references become int, numbers double, strings and enumerations string ('.X.'), '$' and '*' null
        class StepReader
        {
            internal readonly string mText;
            int mPos;

            internal StepReader(string text)
            {
                mText = text;
                mPos = text.IndexOf("DATA;") + 5;
            }

            internal List<(int, string, List<object>)> lines()
            {
                List<(int, string, List<object>)> result = new List<(int, string, List<object>)>();
                while (skip() == '#')
                {
                    int id = (int)value();
                    mPos = mText.IndexOf('=', mPos) + 1;
                    skip();
                    string name = word();
                    result.Add((id, name, (List<object>)value()));
                    mPos = mText.IndexOf(';', mPos) + 1;
                }
                return result;
            }

            char skip()
            {
                while (char.IsWhiteSpace(mText[mPos]) || string.CompareOrdinal(mText, mPos, "/*", 0, 2) == 0)
                    mPos = mText[mPos] == '/' ? mText.IndexOf("*/", mPos) + 2 : mPos + 1;
                return mText[mPos];
            }

            string word()
            {
                int start = mPos;
                while (char.IsLetterOrDigit(mText[mPos]) || mText[mPos] == '_')
                    mPos++;
                return mText.Substring(start, mPos - start).ToUpperInvariant();
            }

            object value()
            {
                char c = skip();
                if (c == '(')
                {
                    List<object> list = new List<object>();
                    mPos++;
                    if (skip() == ')')
                    {
                        mPos++;
                        return list;
                    }
                    do
                    {
                        list.Add(value());
                    }
                    while (skip() == ',' && mPos++ > 0);
                    mPos++;
                    return list;
                }
                if (c == '\'')
                    return text();
                if (c == '$' || c == '*')
                {
                    mPos++;
                    return null;
                }
                if (c == '#')
                {
                    mPos++;
                    return int.Parse(word(), CultureInfo.InvariantCulture);
                }
                if (c == '.')
                {
                    int end = mText.IndexOf('.', mPos + 1) + 1;
                    string e = mText.Substring(mPos, end - mPos);
                    mPos = end;
                    return e;
                }
                if (char.IsLetter(c))
                {
                    // a typed value such as IFCLABEL('x'): its single value
                    word();
                    return ((List<object>)value())[0];
                }
                int start = mPos;
                while ("0123456789+-.Ee".IndexOf(mText[mPos]) >= 0)
                    mPos++;
                return double.Parse(mText.Substring(start, mPos - start), CultureInfo.InvariantCulture);
            }

            string text()
            {
                StringBuilder sb = new StringBuilder();
                for (mPos++; ; mPos++)
                {
                    char c = mText[mPos];
                    if (c == '\'' && mText[mPos + 1] == '\'')
                        sb.Append(mText[++mPos]);
                    else if (c == '\'')
                        break;
                    else if (c == '\\' && mText[mPos + 1] == '\\')
                        sb.Append(mText[++mPos]);
                    else if (c == '\\' && string.CompareOrdinal(mText, mPos, "\\X2\\", 0, 4) == 0)
                    {
                        for (mPos += 4; mText[mPos] != '\\'; mPos += 4)
                            sb.Append((char)Convert.ToInt32(mText.Substring(mPos, 4), 16));
                        mPos += 3;
                    }
                    else if (c == '\\' && string.CompareOrdinal(mText, mPos, "\\X\\", 0, 3) == 0)
                    {
                        sb.Append((char)Convert.ToInt32(mText.Substring(mPos + 3, 2), 16));
                        mPos += 4;
                    }
                    else
                        sb.Append(c);
                }
                mPos++;
                return sb.ToString();
            }
        }
    }

    public abstract class IfcRoot : BaseClassIfc
    {
        readonly BaseClassIfc mOwnerHistory;

        public string GlobalId { get; set; } = DatabaseIfc.NewGlobalId();
        public string Name { get; set; }
        public string Description { get; set; }

        internal IfcRoot(DatabaseIfc db) : base(db)
        {
            mOwnerHistory = db.ownerHistory();
        }

        internal string Head => S(GlobalId) + "," + R(mOwnerHistory) + "," + S(Name) + "," + S(Description);
    }

    public abstract class IfcProduct : IfcRoot
    {
        internal BaseClassIfc mPlacement, mRepresentation;
        internal string mActivity;

        internal IfcProduct(DatabaseIfc db) : base(db)
        {
        }

        // GlobalId .. Representation (ObjectType unset)
        internal string Head7 => Head + ",$," + R(mPlacement) + "," + R(mRepresentation);

        // beams and columns: placed at the start point, an axis polyline to the end, contained in the host
        internal void axis(IfcSpatialElement host, string name, Point3d start, Point3d end)
        {
            Name = name;
            mPlacement = Database.Placement(host.mPlacement, Database.Axis(new Point3d(start - host.mOrigin)));
            mRepresentation = Database.Shape("IFCSHAPEREPRESENTATION", "Axis", "Curve3D", Database.Polyline(new[] { Database.Point(0, 0, 0), Database.Point(new Point3d(end - start)) }));
            host.contain(this);
        }

        // structural actions: named after their load, placed like their item, in the load group, connected to the item
        internal void activity(IfcStructuralLoadGroup group, IfcStructuralItem on, IfcStructuralLoad load, bool global)
        {
            // AppliedLoad, GlobalOrLocal, DestabilizingLoad
            mActivity = R(load) + (global ? ",.GLOBAL_COORDS." : ",.LOCAL_COORDS.") + ",.F.";
            Name = load.mName;
            mPlacement = on.mPlacement;
            group.assign(this);
            Database.Rel("IFCRELCONNECTSSTRUCTURALACTIVITY", () => R(on) + "," + R(this));
        }
    }
}
