using UnityEngine;

namespace TelraTia.BelnoTra.Styles
{
	/// <summary>
	/// The look of a BelnoTra view (dialog prompt ...), handed to the view in its flow parameters under "STYLE".
	/// </summary>
	[CreateAssetMenu(fileName = "BUIStyleResource", menuName = "ScriptableObjects/BelnoTra/BUIStyleResource", order = 1)]
	public class BUIStyleResource : ScriptableObject
	{
	}
}
