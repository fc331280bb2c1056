using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
/// <summary>
/// Reveal sweeps the cutoff left to right across the camera view, then swaps renderers back to the
/// prefab materials and marks the areas NORMAL.
/// </summary>
public class SubMapCharacterTerrainDesaturation : CharacterTerrainDesaturation
{
    [SerializeField]
    protected AudioClip m_RevealSFX;

    //position of cutoff on spawn...used to reset cutoff position when reveal is done so that the camera has a new x bound-line
    private Vector3 m_CutOffInitialPosition;

    private bool m_IsRevealing;
    public float Fade
    {
        get { return m_Fade ; }
        set { m_Fade = value; } 
    }

    public bool IsRevealing
    {
        get { return m_IsRevealing; }
        set { m_IsRevealing = value; }
    }

    protected List<ParticleSystem> m_Particles = new List<ParticleSystem>();

    //should be computed based on the camera size, we need an offset outside the camera
    //so that the fade out effect is smooth
    [SerializeField]
    protected float m_Speed = 350;

    [SerializeField]
    protected float m_Fade = 50;

    //this is number of pixels , offset outside of camera
    private float m_StartAndEndOffset = 50;

    protected override void Awake()
    {
        base.Awake();
        if(m_CutOff != null)
        {
            m_CutOffInitialPosition = m_CutOff.position;
            m_Particles.AddRange(m_CutOff.gameObject.GetComponentsInChildren<ParticleSystem>(true));
        }
    }

    /// <summary>
    /// With no areas this does nothing. Only area 0's character, reveal level and state decide the
    /// outcome for every area.
    /// </summary>
    public void SetTerrian( SubMapProgression.eProgressionState progressionState, bool newLevelToReveal)
    {

            if(m_Areas.Count > 0)
            {
                int numCompletedChar = AchievementManager.Instance.GetNumLevelsCompleted((eCharacterId)m_Areas[0].m_CharacterId);

                //force hide the cut out
                if (((progressionState == SubMapProgression.eProgressionState.HIDE_NEW && newLevelToReveal && numCompletedChar <= m_Areas[0].m_LevelReveal) ||
                    numCompletedChar < m_Areas[0].m_LevelReveal && m_Areas[0].m_State != AreaDesaturation.eState.NORMAL))
                {
                    for(int i = 0 ; i < m_Areas.Count ; i++)
                    {
                        Desaturate(i);
                    }
                }
                else if (progressionState == SubMapProgression.eProgressionState.REVEAL_NEW && newLevelToReveal
                    && m_Areas[0].m_State == AreaDesaturation.eState.NORMAL)
                {
                    // A reveal starts only while area 0 is still NORMAL.
                    this.StartStoppableCoroutine(StartRevealSequence(), true);
                }
            }
    }

    public int GetLevelReveal()
    {
        if(m_Areas.Count > 0)
        {
            return m_Areas[0].m_LevelReveal;
        }

        // -1 means there are no areas.
        return -1;
    }

    //move from left to right
    private IEnumerator  StartRevealSequence()
    {
        // If there is no main camera, end stays at this value and the cutoff keeps its current
        // position.
        const float INIT_CUT_OFF_POS = -1000;

        m_IsRevealing = true;
        //position for the cut off to go so that it covers whole color part of the map
        float end = INIT_CUT_OFF_POS;

        //For mobile if the aspect ratio is different, not all area is showed
        Camera camera = CameraManager.Instance.MainCamera;
        if (camera != null)
        {
            // Half the view width is aspect * orthographicSize. With camera x 0, aspect 1.5, size
            // 384 and offset 50, the sweep runs from -626 to 626.
            end = camera.transform.position.x + (camera.aspect * camera.orthographicSize) + m_StartAndEndOffset;
            //start position
            m_CutOff.position = new Vector3( camera.transform.position.x - (camera.aspect * camera.orthographicSize) - m_StartAndEndOffset, m_CutOff.position.y,  m_CutOff.position.z);
        }
        
        if (m_CutOff != null)
        {
            AudioManager.Instance.PlaySFX( m_RevealSFX );

            for(int i = 0; i < m_Particles.Count; i++)
            {
                // Particles are pushed m_Fade units along x before playing.
                m_Particles[i].transform.position += new Vector3(m_Fade,0,0);
                m_Particles[i].Play();
            }

            //toggle state
            for(int i = 0; i < m_Areas.Count; i++)
            {
                m_Areas[i].m_State = AreaDesaturation.eState.REVEALING;
            }
            
            // The cutoff advances m_Speed units per second. Each frame, every material that has
            // the properties gets the current _Fade and cutoff x.
            while(m_CutOff.position.x < end)
            {
                m_CutOff.position += new Vector3(Time.deltaTime * m_Speed, 0 , 0);
                

                foreach(Material mat in m_MaterialDictoinary.Values)
                {
                    if(mat.HasProperty("_Fade") )
                    {
                         mat.SetFloat("_Fade", m_Fade);
                    }

                    if(mat.HasProperty( CUTOFF_PROPERTY ) )
                    {
                        mat.SetFloat(CUTOFF_PROPERTY, m_CutOff.position.x);
                    }

                }

                yield return null; 
            }
            
        }

        // Runs even when there is no cutoff, so the materials and particles are still reset.
        OnRevealEnd();
    }

    private void OnRevealEnd()
    {
        m_IsRevealing = false;
        if (m_CutOff != null)
        {
            m_CutOff.position = m_CutOffInitialPosition;
        }
        
        //set back renderer to material to prefab version so that when we go back and forth
        //there is no mat leaked
        foreach(Material material in m_MaterialDictoinary.Keys)
        {
            for(int i = 0; i < m_Areas.Count; i++)
            {
                if(m_Areas[i].m_Renderer.sharedMaterial  == m_MaterialDictoinary[material])
                {
                    m_Areas[i].m_Renderer.sharedMaterial = material;
                    m_Areas[i].m_State = AreaDesaturation.eState.NORMAL;
                   
                    Destroy(m_MaterialDictoinary[material]);
                }
            }
        }

        // The copies were destroyed above, so the dictionary must not keep them.
        m_MaterialDictoinary.Clear();

        for(int i = 0; i <m_Particles.Count; i++)
        {
            m_Particles[i].Stop();
        }
    }
}
