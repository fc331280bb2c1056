/*
 * Imitates a rotating beam by scaling a light anchor with the absolute cosine of elapsed time
 * times speed. The anchor is flipped 180 degrees on Y while the cosine is negative. A front light
 * grows while the beam is nearly edge-on during alternate half-turns.
 */
using UnityEngine;

public class LighthouseLight : MonoBehaviour {

    private static readonly Vector3 FLIPPED_ROTATION = new Vector3(0f, 180f, 0f);

    [SerializeField, Header("Rotation")]
    private Transform m_LightAnchor;
    [SerializeField]
    private float m_Speed;

    [SerializeField, Header("Front Light")]
    private Transform m_FrontLight;
    [Range(0f, 1f), SerializeField]
    private float m_FrontLightRatio;
    private float m_StartTime;
    private bool m_IsInFront;

    private void Awake(){
        m_StartTime = Time.time;
    }

    private void Update(){
        if(PauseManager.Instance.IsPaused){
            return;
        }

        UpdateScale();
    }

    //Updates the scale using Cos
    private void UpdateScale(){
        float value = Mathf.Cos(Time.time * m_Speed - m_StartTime * m_Speed);
        // In front while the elapsed phase divided by pi truncates to an even number, i.e. phase
        // in [0, pi), [2pi, 3pi) and so on.
        m_IsInFront = (int)((Time.time * m_Speed - m_StartTime * m_Speed) / Mathf.PI) % 2 == 0;

        if(value < 0){
            value *= -1;
            m_LightAnchor.localEulerAngles = FLIPPED_ROTATION;
        }else{
            m_LightAnchor.localEulerAngles = Vector3.zero;
        }

        m_LightAnchor.localScale = Vector3.one * value;

        if(m_FrontLight != null){
            if(m_IsInFront && value < m_FrontLightRatio && m_FrontLightRatio > 0f){
                // For example, ratio 0.2 and value 0.05 give front scale 0.75; the positive-ratio
                // check keeps the division from using zero.
                m_FrontLight.localScale = Vector3.one * (1 - (value / m_FrontLightRatio));
            }else{
                m_FrontLight.localScale = Vector3.zero;
            }
        }
    }
}
