/*
 * Picks which special character appears as a customer and runs its reveal when that customer
 * reaches a slot. Characters are drawn from a shuffled static pool that refills from a used list,
 * so choices rotate across instances. SetCustomer blacks out the customer's material. When the
 * customer reaches a slot, RevealCustomer waits for the voiceover or a timeout. It then fires the
 * in-slot event, plays confetti, fades the overlay and fades the color back to white. Initialize,
 * which creates the overlay, and SetCustomer must both come before the reveal starts, because the
 * coroutine uses the overlay, the customer and the material.
 */
using TelraTia.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialEventController : MonoBehaviour
{
    private const string SPECIAL_EVENT_CUSTOMER_ID_FORMAT = "SPECIAL_CUSTOMER_{0}";
    private const string SPECIAL_EVENT_OVERLAY_PATH = "Prefabs/GameScene/Common/SpecialCustomerOverlay";

    private const float MAX_WAIT_TIME = 5.0f;
    private static readonly Vector3 TREAT_ANCHOR_POSTION = new Vector3(-28, -26, 0.1f);

    public const float REVEAL_DELAY = 0.75f;
    public const float REVEAL_TIME = 0.25f;

    [SerializeField]
    private List<ParticleSystem> m_Particles = new List<ParticleSystem>();

    private Customer m_SpecialEventCusomter;
    private Material m_SpecialEventCustomerMaterial;
    private SpecialEventOverlay m_SpecialEventOverlay;
    private System.Action m_OnCustomerRevealDone;

	// VO stuff
	private bool m_VODone;

    private static int RESHUFFLE_VALUE = 2;
    /// <summary>
    /// Static, so the draw order persists across controllers. It stays null until the first
    /// ResetSpecialCustomerPool builds it.
    /// </summary>
    private static List<eCharacterId> m_SpecialCharacterPool = null;
    private static List<eCharacterId> m_SpecialCharacterUsedPool = new List<eCharacterId>();

    public System.Action OnCustomerRevealDoneDelegate
    {
        get { return m_OnCustomerRevealDone; }
        set { m_OnCustomerRevealDone = value; }
    }

    protected void Awake()
    {
        ResetSpecialCustomerPool();
    }

    public void Initialize()
    {
        m_SpecialEventOverlay = Instantiate(Resources.Load<SpecialEventOverlay>(SPECIAL_EVENT_OVERLAY_PATH));

        if (m_SpecialEventOverlay != null)
        {
            m_SpecialEventOverlay.transform.parent = transform;
			m_SpecialEventOverlay.transform.position = Vector3.zero;
            // Faded out at once, so the overlay is hidden until FadeInOverlay runs.
            m_SpecialEventOverlay.FadeOutOverlay(true);
        }

        m_VODone = false;
    }

    public void SetCustomer(Customer specialEventCustomer)
    {
        m_SpecialEventCusomter = specialEventCustomer;
        DarkenCustomer();
    }

    public void FadeInOverlay(System.Action onDone = null)
    {
        m_SpecialEventOverlay.FadeInOverlay(false, onDone);
    }

    public void OnSpecialEventCustomerReachedSlot()
    {
        this.StartStoppableCoroutine(RevealCustomer(REVEAL_DELAY));
    }

	public void OnVoDone(TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource vo)
	{
		m_VODone = true;
	}

    public eCustomerId GetSpecialCustomer(eCharacterId currentCharacter)
    {
        // Tops up the pool before drawing, so it holds more than RESHUFFLE_VALUE entries whenever
        // it gets refilled.
        ResetSpecialCustomerPool();

        bool keepOffCurrent = true;
        eCharacterId returnValue = eCharacterId.STRAWBERRY;
        // Draws from the front and skips the current character. A skipped entry also goes to the
        // used list. For example, with [CHERRY, LEMON, ...] and current CHERRY, CHERRY moves to
        // used and LEMON is returned. If the pool runs out, the last draw is kept even when it
        // matches, and STRAWBERRY is used only when nothing was drawn.
        while (keepOffCurrent && m_SpecialCharacterPool.Count > 0)
        {
            returnValue = m_SpecialCharacterPool[0];
            m_SpecialCharacterPool.RemoveAt(0);
            m_SpecialCharacterUsedPool.Add(returnValue);

            if (returnValue != currentCharacter)
            {
                keepOffCurrent = false;
            }
        }

        // Formats the character's Value into the special-customer id string, then casts it to
        // eCustomerId.
        eCustomerId id = (eCustomerId)string.Format(SPECIAL_EVENT_CUSTOMER_ID_FORMAT, returnValue.Value);
        return id;
    }

    private void ResetSpecialCustomerPool()
    {
        if (m_SpecialCharacterPool == null)
        {
            m_SpecialCharacterPool = new List<eCharacterId>() { 
                eCharacterId.BLUEBERRY,
                eCharacterId.CHERRY,
                eCharacterId.LEMON,
                eCharacterId.ORANGE,
                eCharacterId.RASPBERRY,
                eCharacterId.STRAWBERRY
            };

            RandomlySortList(m_SpecialCharacterPool);
        }
        else if (m_SpecialCharacterPool.Count <= RESHUFFLE_VALUE)
        {
            RandomlySortList(m_SpecialCharacterUsedPool);
            m_SpecialCharacterPool.AddRange(m_SpecialCharacterUsedPool);
            m_SpecialCharacterUsedPool.Clear();
        }
    }

    private void DarkenCustomer()
    {
        // The material is taken only once, from the first renderer. It is the shared material,
        // which RevealCustomer later lerps back to white.
        if (m_SpecialEventCusomter != null && m_SpecialEventCustomerMaterial == null)
        {
            Renderer[] renderders = m_SpecialEventCusomter.GetComponentsInChildren<Renderer>();
            if (renderders != null && renderders.Length > 0)
            {
                m_SpecialEventCustomerMaterial = renderders[0].sharedMaterial;
                m_SpecialEventCustomerMaterial.color = Color.black;
            }
        }
    }

    private void OnOverlayFadeOutComplete()
    {
        Destroy(m_SpecialEventOverlay.gameObject);
    }

    private IEnumerator RevealCustomer(float delay)
    {
        yield return new WaitForSeconds(delay);

		float waitTime = 0.0f;
		// Polls each frame until OnVoDone sets the flag or MAX_WAIT_TIME of 5 seconds builds up
		// from Time.deltaTime, so a voiceover that never finishes can't stall the reveal.
		while (!m_VODone)
		{
			waitTime += Time.deltaTime;

			if (waitTime >= MAX_WAIT_TIME)
			{
				break;
			}
			
			yield return null;
		}

        GameEvents.Fire(GameEvent.OnCustomerInSlot, this, new object[] { m_SpecialEventCusomter.CustomerData.CustomerId });
        AudioManager.Instance.PlaySFX("SSCICI_IG_SpecialConfetti");
        m_SpecialEventOverlay.FadeOutOverlay();
        m_Particles.ForEach(p => p.Play());

        float time = 0.0f;
        while (time < REVEAL_TIME)
        {
            // The ratio runs from 0 to just under 1 across REVEAL_TIME, and the loop ends before
            // reaching pure white, so the color is set to white afterward.
            m_SpecialEventCustomerMaterial.color = Color.Lerp(Color.black, Color.white, time / REVEAL_TIME);
            time += Time.deltaTime;
            yield return null;
        }

        m_SpecialEventCustomerMaterial.color = Color.white;

        if (m_OnCustomerRevealDone != null)
        {
            m_OnCustomerRevealDone();
        }

		// Cleared here, so the next reveal waits for a new voiceover callback.
		m_VODone = false;

        m_SpecialEventCusomter.ChangeTreatAnchorLocalPosition(TREAT_ANCHOR_POSTION);
        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlayMusic();
    }

    /// <summary>
    /// Fisher–Yates shuffle in place. Random.Range with int arguments excludes the maximum, so i +
    /// 1 lets each element stay where it is.
    /// </summary>
    private void RandomlySortList(List<eCharacterId> listToSort)
    {
        for (int i = listToSort.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            eCharacterId temp = listToSort[i];
            listToSort[i] = listToSort[j];
            listToSort[j] = temp;
        }
    }
}
