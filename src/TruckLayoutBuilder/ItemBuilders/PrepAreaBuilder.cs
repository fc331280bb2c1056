/*
 * Prep areas are set up through Setup rather than the per-item overrides, which are left empty.
 * Setup pairs each prep area with a visual by index and reuses the last visual when there are more
 * areas than visuals.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TruckLayoutBuilder
{
	public class PrepAreaBuilder : TruckItemBuilder
	{
		[SerializeField]
		private List<AlriLix> m_PrepAreas = new List<AlriLix>();
		
		public void Setup(string id, TruckItemVisual[] itemVisuals, List<AlriLixAtlasData> atlasDatas)
		{
			m_Id = id;
			RecursiveNameChange(transform);
			
			// With no visuals, every prep area keeps its current sprite and colors.
			if(itemVisuals.Length > 0)
			{
				int j = 0;
				for(int i = 0; i < m_PrepAreas.Count; i++)
				{
					SetupSprite(m_PrepAreas[i], itemVisuals[j], atlasDatas);
					ApplyColorRamp(m_PrepAreas[i], itemVisuals[j]);
					
					// Stops at the last visual: 3 areas and 2 visuals use visuals 0, 1, 1.
					if(j+1 < itemVisuals.Length)
						j++;
				}
			}
		}
		
		protected override void SetupSprites(TruckItemInfo itemInfo, List<AlriLixAtlasData> atlasDatas)
		{
		}
		
		protected override void ApplyColorRamps(TruckItemInfo itemInfo, List<Material> sharedMaterials = null)
		{
		}
	}
}
