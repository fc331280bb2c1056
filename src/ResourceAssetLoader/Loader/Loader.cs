using System.Collections.Generic;
using UnityEngine;

namespace ResourceAssetLoader
{
	/// <summary>
	/// Loads prefabs from Resources by key (the keys and paths are set in <see cref="m_AssetPathList"/>)
	/// and instantiates them as children of a transform.
	/// </summary>
	public class Loader : MonoBehaviour
	{
		#region Public Fields

		/// <summary>
		/// Keys and the Resources paths of the prefabs they load.
		/// </summary>
		public List<sAssetKeyValuePair> m_AssetPathList = new List<sAssetKeyValuePair>();

		#endregion

		#region Public Methods

		/// <summary>
		/// Instantiates the prefab registered under <paramref name="key"/> as a child of <paramref name="parent"/>.
		/// </summary>
		/// <param name="key">Key of the asset in m_AssetPathList.</param>
		/// <param name="parent">Transform the instance is parented under.</param>
		/// <param name="resetTransform">Put the instance at the parent's origin (local position and rotation zero, scale one) instead of keeping the prefab's local transform.</param>
		/// <param name="sync">Load the prefab now. Resources are read from the game's files, which completes at once, so both values return the instance.</param>
		/// <param name="worldPositionStays">Keep the prefab's world transform when parenting (ignored when resetting the transform).</param>
		/// <returns>The instance, or null when the key or its prefab is missing.</returns>
		public GameObject LoadAndAssignAssetAsChildren(string key, Transform parent, bool resetTransform = true, bool sync = true, bool worldPositionStays = false)
		{
			int index = m_AssetPathList.FindIndex(x => x.key == key);
			if (index < 0)
			{
				Debug.LogError(string.Format("{0}: no asset with key \"{1}\".", name, key));
				return null;
			}

			string assetPath = m_AssetPathList[index].AssetPath;
			GameObject prefab = Resources.Load<GameObject>(assetPath);
			if (prefab == null)
			{
				Debug.LogError(string.Format("{0}: unable to load asset \"{1}\" at \"{2}\".", name, key, assetPath));
				return null;
			}

			GameObject instance = Instantiate(prefab) as GameObject;
			instance.name = prefab.name;
			instance.transform.SetParent(parent, !resetTransform && worldPositionStays);

			if (resetTransform)
			{
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;
			}

			return instance;
		}

		#endregion
	}
}
