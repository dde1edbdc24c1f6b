/*
 * Pairs a collection-detail model with a unit GameObject, both set in the inspector.
 */
using UnityEngine;

public class BookBaseController : MonoBehaviour
{
    public CollectionDetailModel model;
    public GameObject unit;

}
