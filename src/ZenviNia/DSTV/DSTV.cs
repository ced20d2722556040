/*
 * Builds a plain object model of a DSTV structural model. Each constructor takes the DatabaseDSTV
 * and appends the new object to its list, so the database ends up holding materials, vertices,
 * substructures, nodes, boundary conditions, sections and elements mixed in one sequence. Objects
 * refer to each other directly: a Node holds its SubStructure and Vertex, and an Element holds its
 * Nodes, sections and Material. Anything referenced must therefore exist before the object that
 * uses it. Boundary_Condition and Cross_Section can only be made through their factory methods,
 * which return null and add nothing when there is no restraint or no name.
 */
using System.Collections;
using System.Collections.Generic;

using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;

// Structural model objects of the DSTV steel-construction interface, as exportToSTEEL builds them.
namespace ZenviNia.DSTV
{
    // Holds every object created with it, in creation order.
    public class DatabaseDSTV : IEnumerable
    {
        /// <summary>
        /// Internal so that the constructors in this assembly can append to it, while outside code
        /// can only enumerate it.
        /// </summary>
        internal readonly List<object> mItems = new List<object>();

        public IEnumerator GetEnumerator()
        {
            // Hands out the list's own enumerator, so creating another object in the same database
            // while enumerating makes the enumerator throw InvalidOperationException on its next
            // step.
            return mItems.GetEnumerator();
        }
    }

    public enum SubStructureTypeEnum { THREE_DIM }

    public class Material
    {
        public Material(DatabaseDSTV db, string name)
        {
            BEZ = name;
            db.mItems.Add(this);
        }

        public string BEZ;
        public double E, G, RHO, ALPHA_T;
    }

    public class Vertex
    {
        /// <summary>
        /// Delegates with NR 0, so every vertex made through this overload carries the number 0.
        /// </summary>
        public Vertex(DatabaseDSTV db, double x, double y, double z)
            : this(db, 0, x, y, z)
        {
        }
        public Vertex(DatabaseDSTV db, int nr, double x, double y, double z)
        {
            NR = nr;
            X = x;
            Y = y;
            Z = z;
            db.mItems.Add(this);
        }

        public int NR;
        public double X, Y, Z;
    }

    // A substructure with its origin and two axis vertices.
    public class SubStructure
    {
        /// <summary>
        /// Vertices keeps v1, v2 and v3 in argument order, so the origin is always Vertices[0].
        /// </summary>
        public SubStructure(DatabaseDSTV db, int nr, SubStructureTypeEnum type, string name, Vertex v1, Vertex v2, Vertex v3)
        {
            NR = nr;
            Type = type;
            BEZ = name;
            Vertices = new[] { v1, v2, v3 };
            db.mItems.Add(this);
        }

        public int NR;
        public SubStructureTypeEnum Type;
        public string BEZ;
        public Vertex[] Vertices;
    }

    public class Node
    {
        public Node(DatabaseDSTV db, int nr, SubStructure sub, Vertex vertex)
        {
            NR = nr;
            Sub = sub;
            Vertex = vertex;
            db.mItems.Add(this);
        }

        public int NR;
        public SubStructure Sub;
        public Vertex Vertex;
    }

    // The restraint of a node.
    public class Boundary_Condition
    {
        /// <summary>
        /// Private, so create below is the only way to make one.
        /// </summary>
        Boundary_Condition(DatabaseDSTV db, Node node, StructNodeRestraint restraint)
        {
            Node = node;
            Restraint = restraint;
            db.mItems.Add(this);
        }

        public Node Node;
        public StructNodeRestraint Restraint;

        /// <summary>
        /// Returns null and adds nothing to db when the StructNode has no restraint. Otherwise the
        /// StructNodeRestraint object itself is stored, not a copy.
        /// </summary>
        public static Boundary_Condition create(DatabaseDSTV db, StructNode structNode, Node node)
        {
            return structNode.Restraint == null ? null : new Boundary_Condition(db, node, structNode.Restraint);
        }
    }

    public class Cross_Section
    {
        Cross_Section(DatabaseDSTV db, string name)
        {
            BEZ = name;
            db.mItems.Add(this);
        }

        public string BEZ;

        // A cross section named after the section; null for a section without a name.
        public static Cross_Section createCS(DatabaseDSTV db, StructPropSec section)
        {
            // Each call makes a new object even for a name already seen, so callers that want one
            // Cross_Section per name must keep their own map.
            return string.IsNullOrEmpty(section.Name) ? null : new Cross_Section(db, section.Name);
        }
    }

    // A member between two nodes, with start and end cross sections and a material (may be null).
    public class Element
    {
        /// <summary>
        /// The nodes list is stored as passed, so later changes to the caller's list also show in
        /// Nodes.
        /// </summary>
        public Element(DatabaseDSTV db, int nr, double beta, List<Node> nodes, Cross_Section start, Cross_Section end, Material material)
        {
            NR = nr;
            Beta = beta;
            Nodes = nodes;
            Start = start;
            End = end;
            Material = material;
            db.mItems.Add(this);
        }

        public int NR;
        public double Beta;
        public List<Node> Nodes;
        public Cross_Section Start, End;
        public Material Material;
    }
}
