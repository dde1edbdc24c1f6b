using System.Collections.Generic;

// The area map's cities and masses joined by roads; finds the shortest walk between two of them.
public class AreaMapGraph
{
    public List<AreaMapNode> nodes = new List<AreaMapNode>();

    public void initList()
    {
        nodes = new List<AreaMapNode>();
    }

    // The nodes from start to end (both included) along the shortest roads, each with the cost of the road
    // that leads to it; empty when start is end or end cannot be reached.
    public List<AreaMapNode> Execute(AreaMapNode start, AreaMapNode end)
    {
        List<AreaMapNode> route = new List<AreaMapNode>();
        if (start == null || end == null || start == end)
        {
            return route;
        }
        Dictionary<AreaMapNode, float> dist = new Dictionary<AreaMapNode, float>();
        Dictionary<AreaMapNode, AreaMapEdge> via = new Dictionary<AreaMapNode, AreaMapEdge>();
        List<AreaMapNode> open = new List<AreaMapNode>();
        dist[start] = 0f;
        open.Add(start);
        while (open.Count > 0)
        {
            AreaMapNode node = open[0];
            foreach (AreaMapNode n in open)
            {
                if (dist[n] < dist[node])
                {
                    node = n;
                }
            }
            open.Remove(node);
            if (node == end)
            {
                break;
            }
            foreach (AreaMapEdge edge in node.edges)
            {
                AreaMapNode next = edge.Other(node);
                float d = dist[node] + edge.cost;
                if (!dist.ContainsKey(next) || d < dist[next])
                {
                    dist[next] = d;
                    via[next] = edge;
                    if (!open.Contains(next))
                    {
                        open.Add(next);
                    }
                }
            }
        }
        if (!via.ContainsKey(end))
        {
            return route;
        }
        for (AreaMapNode n = end; n != start; n = via[n].Other(n))
        {
            n.fromEdgeCost = via[n].cost;
            route.Insert(0, n);
        }
        start.fromEdgeCost = 0f;
        route.Insert(0, start);
        return route;
    }
}
