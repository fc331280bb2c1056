/*
 * Sets the pause menu's more-apps location and anchor prefab path.
 */
using UnityEngine;

public class PauseMenuMarketing : BaseMarketing 
{
    public PauseMenuMarketing()
    {
        m_MoreAppsLocation = "PauseMenu";
        m_MoreAppsPath = "Prefabs/MoreApps/PauseMenu_MoreAppsAnchor";
    }
}
