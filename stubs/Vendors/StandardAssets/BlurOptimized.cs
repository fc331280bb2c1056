// Stand-in for Standard Assets' BlurOptimized image effect: keeps its settings, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour
	{
	}
}
