/*
 * Builds a topping item from ToppingItemInfo: sets the container and dragged sprites, then tints
 * the placed assets, the container and the dragged asset. Any other info type is ignored.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TruckLayoutBuilder
{
	public class ToppingItemBuilder : TruckItemBuilder
	{
		[SerializeField] protected AlriLix m_ContainerAsset;
		[SerializeField] protected AlriLix m_DraggedAsset;

		protected override void SetupSprites(TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas)
		{
			if (itemInfo is ToppingItemInfo)
			{
				ToppingItemInfo toppingItemInfo = itemInfo as ToppingItemInfo;
				
				SetupSprite(m_ContainerAsset, toppingItemInfo.Container, atlasDatas);
				SetupSprite(m_DraggedAsset, toppingItemInfo.Dragged, atlasDatas);
			}
		}
		
		protected override void ApplyColorRamps(TruckItemInfo itemInfo, List<Material> sharedMaterials = null)
		{
			if (itemInfo is ToppingItemInfo)
			{
				ToppingItemInfo toppingItemInfo = itemInfo as ToppingItemInfo;
				
				AlriLix alriLix = null;
				// Placed assets without an AlriLix are skipped. The two numeric arguments are the
				// amount minus one and the amount, so an amount of 3 passes 2 and 3.
				for (int i = 0; i < m_PlacedAssets.Count; i++)
				{
					alriLix = m_PlacedAssets[i].GetComponent<AlriLix>();
					if (alriLix != null)
					{
						 ApplyColorRamp(alriLix, toppingItemInfo.MainColorRamp, toppingItemInfo.MainColorRampAmount - 1, toppingItemInfo.MainColorRampAmount, sharedMaterials);
					}
				}
				
				// The container and dragged assets use their own ramp data, not MainColorRamp.
				ApplyColorRamp(m_ContainerAsset, toppingItemInfo.Container, sharedMaterials);
				ApplyColorRamp(m_DraggedAsset, toppingItemInfo.Dragged, sharedMaterials);
			}
		}
	}
}
