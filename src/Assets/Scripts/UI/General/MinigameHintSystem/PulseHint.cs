using UnityEngine;
using System;
using System.Collections;

// Simple script that makes a game object pulses to indicate it's a hint
public class PulseHint : MonoBehaviour
{
	// Constants
	private const float HINT_TIME = 1.0f;
	private const int HINT_LOOPS = 2;

	// Define default hint scale here
	private static readonly Vector3 DEFAULT_HINT_SCALE = new Vector3(1.15f, 1.15f, 1.0f);

	// Members
	private Vector3 m_HintScale = DEFAULT_HINT_SCALE;
	private int m_HintLoopCount = 0;

	private bool m_IsLooping = false;

	private Action m_OnDone;

	// Properties
	public Vector3 HintScale { get { return m_HintScale; } set { m_HintScale = value; } }

	// Plays the hint
	public void PlayHint(bool loop = false, Action onDone = null)
	{
		// Stop what we currently are doing
		iTween.Stop(gameObject);

		m_HintLoopCount = 0;
		ScaleUp();
		m_IsLooping = loop;
		m_OnDone = onDone;
	}

	public void StopHint()
	{
		// Stop what we currently are doing
		iTween.Stop(gameObject);
		// Resets to unit scale, not to whatever scale the object had before the hint.
		transform.localScale = Vector3.one;

		m_IsLooping = false;
	}

	// Private scale up helper
	private void ScaleUp()
	{
		// Each ScaleUp and ScaleDown leg takes HINT_TIME / 4, so one pulse is 0.5s and two
		// unlooped pulses take 1s. While looping the count never grows, so pulsing runs until
		// StopHint or PlayHint.
		if(m_HintLoopCount < HINT_LOOPS)
		{
			// Configure the iTween
			Hashtable args = new Hashtable();
			args.Add("scale", m_HintScale);
			args.Add("time", HINT_TIME / 4f);
			args.Add("easetype", iTween.EaseType.linear);
			// iTween calls the completion method by name on this object, so renaming ScaleDown or
			// ScaleUp breaks the chain.
			args.Add("oncomplete", "ScaleDown");
			args.Add("oncompletetarget", this.gameObject);

			// Tween to scale
			iTween.ScaleTo(this.gameObject, args);

			// Increase hint loop count
			if(!m_IsLooping)
				m_HintLoopCount++;
		}
		else
		{
			// Fires once after the last pulse and is cleared so it is not called again. StopHint
			// never invokes it.
			if(m_OnDone != null)
			{
				m_OnDone();
				m_OnDone = null;
			}
		}
	}

	// Private scale down helper
	private void ScaleDown()
	{
		// Configure the iTween
		Hashtable args = new Hashtable();
		args.Add("scale", Vector3.one);
		args.Add("time", HINT_TIME / 4f);
		args.Add("easetype", iTween.EaseType.linear);
		args.Add("oncomplete", "ScaleUp");
		args.Add("oncompletetarget", this.gameObject);

		// Tween to scale
		iTween.ScaleTo(this.gameObject, args);
	}
}
