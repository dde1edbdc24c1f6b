// Stand-in for the Chartboost SDK: the base class ChartboostManager derives from; no ad is ever shown.
using UnityEngine;

namespace ChartboostSDK
{
    public class Chartboost : MonoBehaviour
    {
    }
}
