using System.Collections.Generic;
using UnityEngine;

// A city or mass on the area map: where it stands and the roads (edges) that touch it.
public class AreaMapNode
{
    public int index;
    public Vector3 pos;
    public int areaId;
    public int massId;
    public int massType;
    public int massStatus;
    public List<AreaMapEdge> edges = new List<AreaMapEdge>();
    // length of the road walked to reach this node on the last route (0 for the start)
    public float fromEdgeCost;
}
