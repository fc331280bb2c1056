/*
 * Editor tool driven by inspector checkboxes. Setting m_RegenerateLinks builds a name lookup from
 * m_LinkTransforms, then walks this object's hierarchy. Every transform whose name matches gets a
 * LinkTransforms component pointing at the source of that name. Setting m_ToggleBehaviour flips a
 * widescreen flag and reinitializes every TruckLayoutBehaviour child with it.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GenerateLinkTransforms : MonoBehaviour 
{
    public List<Transform> m_LinkTransforms = new List<Transform>();
    private Dictionary<string, Transform> m_LinkLookup = new Dictionary<string, Transform>();

    /// <summary>
    /// Works as a one-shot button: Update clears it before doing the work.
    /// </summary>
    public bool m_RegenerateLinks;

    [Header("Layout Behaviour")]
    public bool m_ToggleBehaviour;
    private bool m_IsWidescreen;

    void Update()
    {
        if (m_RegenerateLinks)
        {
            m_RegenerateLinks = false;
            PopulateDictionary();

            AddLink(transform);
        }

        if (m_ToggleBehaviour)
        {
            m_ToggleBehaviour = false;
            m_IsWidescreen = !m_IsWidescreen;

            TruckLayoutBehaviour[] behaviours = GetComponentsInChildren<TruckLayoutBehaviour>();
            for (int i = 0; i < behaviours.Length; i++)
            {
                behaviours[i].Initialize(m_IsWidescreen);
            }
        }
    }

    private void PopulateDictionary()
    {
        m_LinkLookup.Clear();
        foreach (Transform source in m_LinkTransforms)
        {
            // For duplicate names the first transform in the list is kept.
            if (!m_LinkLookup.ContainsKey(source.name))
            {
                m_LinkLookup.Add(source.name, source);
            }
        }
    }

    private void AddLink(Transform self)
    {
        // The walk starts at this object itself, so the root can be linked too.
        if (m_LinkLookup.ContainsKey(self.name))
        {
            LinkTransforms link = self.GetComponent<LinkTransforms>();
            if (link == null)
            {
                // An existing component is reused, so regenerating only retargets the links.
                link = self.gameObject.AddComponent<LinkTransforms>();
            }
            link.m_LinkedTransform = m_LinkLookup[self.name];
        }

        foreach (Transform child in self)
        {
            AddLink(child);
        }
    }
}
