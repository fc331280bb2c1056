/*
 * Appliance version of the tutorial state base: the appliance context is cached on the first
 * successful lookup and looked up again while null.
 */
using UnityEngine;

public abstract class InGameApplianceFtuxState : InGameFtuxState
{
	private ApplianceContext m_ApplianceContext;

	protected ApplianceContext ApplianceContext
	{
		get
		{
			if ((UnityEngine.Object)m_ApplianceContext == (UnityEngine.Object)null && base.FtuxContext is ApplianceFtuxContext)
			{
				m_ApplianceContext = (base.FtuxContext as ApplianceFtuxContext).ApplianceContext;
			}
			return m_ApplianceContext;
		}
	}
}
