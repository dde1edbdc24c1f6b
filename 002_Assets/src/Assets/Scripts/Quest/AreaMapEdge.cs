using System.Collections.Generic;

// A road between two nodes of the area map; its cost is the road's length.
public class AreaMapEdge
{
    public int cost;
    public List<AreaMapNode> nodes = new List<AreaMapNode>();

    public AreaMapNode Other(AreaMapNode node)
    {
        return nodes[0] == node ? nodes[1] : nodes[0];
    }
}
