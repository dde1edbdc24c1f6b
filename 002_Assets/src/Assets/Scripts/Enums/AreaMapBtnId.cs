using UnityEngine;

// Marks a map button (area or mass) with its node in the area map graph.
public class AreaMapBtnId : MonoBehaviour
{
    public AreaMapNode node;
}
