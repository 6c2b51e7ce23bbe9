/*
 * Puts two road nodes into low and high by the profile length of each node's road mesh, so Equate
 * can match crossovers field by field.
 */
using UnityEngine;

// unique road to road crossover point
public class Connection {
	public RoadNode low;
	public RoadNode high;

	public Connection (RoadNode a, RoadNode b) {
		var an = RoadMesh.GetRoadMeshForNode (a);
		var bn = RoadMesh.GetRoadMeshForNode (b);

		var an2 = an.profile.Length;
		var bn2 = bn.profile.Length;
		if (an2 != bn2) {
			low = an2 < bn2 ? a : b;
			high = an2 < bn2 ? b : a;
		} else {
			// Equal profile lengths fall back to the meshes' instance IDs.
			low = an.GetInstanceID() < bn.GetInstanceID() ? a : b;
			high = an.GetInstanceID() < bn.GetInstanceID() ? b : a;
		}
	}

	public bool Equate(Connection c) {
		return low == c.low && high == c.high;
	}

}
