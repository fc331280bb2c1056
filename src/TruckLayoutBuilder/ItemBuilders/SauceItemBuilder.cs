/*
 * Builds a sauce item from SauceItemInfo: sets the container and icon sprites, applies their color
 * ramps, and can strip splash particles. Any other info type is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TruckLayoutBuilder
{
	public class SauceItemBuilder : TruckItemBuilder
	{
		[SerializeField] protected AlriLix m_ContainerAsset;
		[SerializeField] protected AlriLix m_IconAsset;
		/// <summary>
		/// Returned through ColliderMinSize as 80 by 60, with no depth.
		/// </summary>
		private static readonly Vector3 SAUCE_COLLIDER_MIN_SIZE = new Vector3(80.0f, 60.0f, 0.0f);

		protected override Vector3 ColliderMinSize 
		{
			get { return SAUCE_COLLIDER_MIN_SIZE; }
		}
		
		protected override void SetupSprites(TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas)
		{
			if (itemInfo is SauceItemInfo)
			{
				SauceItemInfo sauceItemInfo = itemInfo as SauceItemInfo;
				
				SetupSprite(m_ContainerAsset, sauceItemInfo.Container, atlasDatas);
				SetupSprite(m_IconAsset, sauceItemInfo.Icon, atlasDatas);
				
				if (!sauceItemInfo.EnableSplashParticle)
				{
					// Passing true includes inactive children. The whole GameObject holding each
					// particle system is destroyed at once, not at the end of the frame, along
					// with its children.
					ParticleSystem[] particleComponents = GetComponentsInChildren<ParticleSystem>(true);
					for (int i = 0; i < particleComponents.Length; ++i)
					{
						DestroyImmediate(particleComponents[i].gameObject);
					}
				}
			}
		}
		
		protected override void ApplyColorRamps(TruckItemInfo itemInfo, List<Material> sharedMaterials = null)
		{
			if (itemInfo is SauceItemInfo)
			{
				SauceItemInfo sauceItemInfo = itemInfo as SauceItemInfo;
				
				 // The same two assets get sprites in SetupSprites, using the same info fields.
				 ApplyColorRamp(m_ContainerAsset, sauceItemInfo.Container, sharedMaterials);
				 ApplyColorRamp(m_IconAsset, sauceItemInfo.Icon, sharedMaterials);
			}
		}
	}
}
