/*
 * Represents an edge between two vertex indices, with equality and hashing that ignore endpoint
 * order, so (3,7) and (7,3) count as the same edge in hash-based collections.
 */
namespace cymeTo.Outsource.MeshAlgorithm
{
    public class MeshEdge
    {
        public int V1;
        public int V2;
        public MeshEdge(int v1, int v2)
        {
            V1 = v1;
            V2 = v2;
        }
        bool _Equal(MeshEdge e)
        {
            if (V1 != e.V1 && V1 != e.V2)
                return false;
            if (V2 != e.V1 && V2 != e.V2)
                return false;
            return true;
        }

        /// <summary>
        /// Returns the other endpoint when v is one of the two, otherwise -1; for edge (4,9),
        /// passing 4 gives 9.
        /// </summary>
        public int Contains(int v)
        {
            if (v == V1)
                return V2;
            if (v == V2)
                return V1;
            return -1;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is MeshEdge))
                return false;
            return _Equal(obj as MeshEdge);
        }

        /// <summary>
        /// Multiplies the smaller index by 100000000 and adds the larger, so both orders hash
        /// alike: (3,7) and (7,3) both give 300000007.
        /// </summary>
        public override int GetHashCode()
        {
            if (V1 < V2)
                return V1.GetHashCode() * 100000000 + V2.GetHashCode();
            return V2.GetHashCode() * 100000000 + V1.GetHashCode();
        }
    }
}
