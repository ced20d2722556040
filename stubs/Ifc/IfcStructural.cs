// Replacement for the IFC toolkit (own code written from the project's calls): the structural analysis model,
// its items, load groups, loads and actions.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZenviNia.Ifc
{
    public enum IfcAnalysisModelTypeEnum { IN_PLANE_LOADING_2D, OUT_PLANE_LOADING_2D, LOADING_3D, USERDEFINED, NOTDEFINED }
    public enum IfcStructuralCurveMemberTypeEnum { RIGID_JOINED_MEMBER, PIN_JOINED_MEMBER, CABLE, TENSION_MEMBER, COMPRESSION_MEMBER, USERDEFINED, NOTDEFINED }
    public enum IfcLoadGroupTypeEnum { LOAD_GROUP, LOAD_CASE, LOAD_COMBINATION_GROUP, LOAD_COMBINATION, USERDEFINED, NOTDEFINED }

    public class IfcGroup : IfcRoot
    {
        List<BaseClassIfc> mAssigned;

        internal IfcGroup(DatabaseIfc db, string name) : base(db)
        {
            Name = name;
        }

        public IfcGroup(IfcStructuralAnalysisModel model, string name, IEnumerable<IfcStructuralItem> items) : this(model.Database, name)
        {
            foreach (IfcStructuralItem item in items)
                assign(item);
            model.assign(this);
        }

        // one IfcRelAssignsToGroup per group
        internal void assign(IfcRoot o) => (mAssigned ?? (mAssigned = Database.RelList("IFCRELASSIGNSTOGROUP", l => l + ",$," + R(this)))).Add(o);
        internal override string StepAttributes() => Head + ",$";
    }

    public class IfcStructuralAnalysisModel : IfcGroup
    {
        readonly IfcAnalysisModelTypeEnum mType;
        internal readonly List<IfcStructuralLoadGroup> mLoadedBy = new List<IfcStructuralLoadGroup>();
        internal readonly BaseClassIfc mSharedPlacement;

        public IfcStructuralAnalysisModel(IfcBuilding building, string name, IfcAnalysisModelTypeEnum type) : base(building.Database, name)
        {
            mType = type;
            mSharedPlacement = building.mPlacement;
            Database.Rel("IFCRELSERVICESBUILDINGS", () => R(this) + ",(" + R(building) + ")");
        }

        internal IfcStructuralAnalysisModel(DatabaseIfc db) : base(db, null)
        {
        }

        internal override string StepAttributes() => Head + ",$," + E(mType) + ",$," + L(mLoadedBy) + ",$" + (Ifc4 ? "," + R(mSharedPlacement) : "");
    }

    public abstract class IfcStructuralItem : IfcProduct
    {
        internal IfcStructuralItem(IfcStructuralAnalysisModel model, string name) : base(model.Database)
        {
            Name = name;
            mPlacement = model.mSharedPlacement;
            model.assign(this);
        }

        internal IfcStructuralItem(DatabaseIfc db) : base(db)
        {
        }
    }

    public class IfcStructuralPointConnection : IfcStructuralItem
    {
        internal readonly BaseClassIfc mVertex;

        public Point3d Point { get; internal set; }

        public IfcStructuralPointConnection(IfcStructuralAnalysisModel model, string name, Point3d point) : base(model, name)
        {
            Point = point;
            mVertex = Database.Ent("IFCVERTEXPOINT", R(Database.Point(point)));
            mRepresentation = Database.Shape("IFCTOPOLOGYREPRESENTATION", "Reference", "Vertex", mVertex);
        }

        internal IfcStructuralPointConnection(DatabaseIfc db) : base(db)
        {
        }

        internal override string StepAttributes() => Head7 + ",$" + (Ifc4 ? ",$" : "");
    }

    public class IfcStructuralCurveMember : IfcStructuralItem
    {
        readonly IfcStructuralCurveMemberTypeEnum mType;
        readonly BaseClassIfc mAxis;

        public IfcStructuralPointConnection StartConnection { get; internal set; }
        public IfcStructuralPointConnection EndConnection { get; internal set; }
        public IfcMaterial Material { get; internal set; }
        public string ProfileName { get; internal set; }

        public IfcStructuralCurveMember(IfcStructuralAnalysisModel model, string name, IfcStructuralPointConnection start, IfcStructuralPointConnection end, IfcStructuralCurveMemberTypeEnum type) : base(model, name)
        {
            mType = type;
            StartConnection = start;
            EndConnection = end;
            mRepresentation = Database.Shape("IFCTOPOLOGYREPRESENTATION", "Reference", "Edge", Database.Ent("IFCEDGE", R(start.mVertex) + "," + R(end.mVertex)));
            foreach (IfcStructuralPointConnection c in new[] { start, end })
                Database.Rel("IFCRELCONNECTSSTRUCTURALMEMBER", () => R(this) + "," + R(c) + ",$,$,$,$");
            // IFC4 needs a local z direction that is not along the member
            Vector3d d = end.Point - start.Point;
            if (Ifc4)
                mAxis = Database.Direction(Math.Abs(d.X) + Math.Abs(d.Y) < Database.Tolerance ? Vector3d.XAxis : Vector3d.ZAxis);
        }

        internal IfcStructuralCurveMember(DatabaseIfc db) : base(db)
        {
        }

        public void AssociateMaterial(IfcMaterial material)
        {
            Material = material;
            material?.associate(this);
        }

        // one IfcGeneralProfileProperties and IfcRelAssociatesProfileProperties per profile name
        public void AssociateProfile(string profileName)
        {
            if (profileName == null)
                return;
            ProfileName = profileName;
            if (!Database.mProfiles.TryGetValue(profileName, out List<BaseClassIfc> members))
            {
                BaseClassIfc properties = Database.Ent("IFCGENERALPROFILEPROPERTIES", S(profileName) + ",$,$,$,$,$,$");
                Database.mProfiles[profileName] = members = Database.RelList("IFCRELASSOCIATESPROFILEPROPERTIES", l => l + "," + R(properties) + ",$,$");
            }
            members.Add(this);
        }

        internal override string StepAttributes() => Head7 + "," + E(mType) + (Ifc4 ? "," + R(mAxis) : "");
    }

    public class IfcStructuralLoadGroup : IfcGroup
    {
        readonly IfcLoadGroupTypeEnum mType;

        public IfcStructuralLoadGroup(IfcStructuralAnalysisModel model, string name, IfcLoadGroupTypeEnum type) : base(model.Database, name)
        {
            mType = type;
            model.mLoadedBy.Add(this);
        }

        public void Assign(IEnumerable<IfcStructuralLoadGroup> cases)
        {
            foreach (IfcStructuralLoadGroup c in cases)
                assign(c);
        }

        internal override string StepAttributes() => Head + ",$," + E(mType) + ",.NOTDEFINED.,.NOTDEFINED.,$,$";
    }

    // Name, then the load's values in the schema's order
    public abstract class IfcStructuralLoad : BaseClassIfc
    {
        internal readonly string mName;
        readonly double[] mValues;

        internal IfcStructuralLoad(DatabaseIfc db, string name, params double[] values) : base(db)
        {
            mName = name;
            mValues = values;
        }

        internal override string StepAttributes() => S(mName) + "," + Fs(mValues);
    }

    public class IfcStructuralLoadSingleForce : IfcStructuralLoad
    {
        public IfcStructuralLoadSingleForce(DatabaseIfc db, string name, Vector3d force, Vector3d moment) : base(db, name, force.X, force.Y, force.Z, moment.X, moment.Y, moment.Z)
        {
        }
    }

    public class IfcStructuralLoadLinearForce : IfcStructuralLoad
    {
        public IfcStructuralLoadLinearForce(DatabaseIfc db, string name, Vector3d force, Vector3d moment) : base(db, name, force.X, force.Y, force.Z, moment.X, moment.Y, moment.Z)
        {
        }
    }

    public class IfcStructuralLoadTemperature : IfcStructuralLoad
    {
        public IfcStructuralLoadTemperature(DatabaseIfc db, string name, double constant, double dy, double dz) : base(db, name, constant, dy, dz)
        {
        }
    }

    public class IfcStructuralPointAction : IfcProduct
    {
        public IfcStructuralPointAction(IfcStructuralLoadGroup group, IfcStructuralItem on, IfcStructuralLoad load, bool global) : base(group.Database)
        {
            activity(group, on, load, global);
        }

        // CausedBy in IFC2X3
        internal override string StepAttributes() => Head7 + "," + mActivity + (Ifc4 ? "" : ",$");
    }

    public class IfcStructuralLinearAction : IfcProduct
    {
        public IfcStructuralLinearAction(IfcStructuralLoadGroup group, IfcStructuralCurveMember on, IfcStructuralLoad load, bool global) : base(group.Database)
        {
            activity(group, on, load, global);
        }

        internal override string StepAttributes() => Head7 + "," + mActivity + (Ifc4 ? ",.TRUE_LENGTH.,.LINEAR." : ",$,.TRUE_LENGTH.");
    }
}
