// Stand-in for Unity Standard Assets' image effects: behaviours that are only switched on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class NoiseAndScratches : MonoBehaviour { }
    public class Grayscale : MonoBehaviour { }
}
