using System;
using UnityEngine;
using TelraTia.Drawing;

/// <summary>
/// Drawing canvas bitten along lines. Once its CanvasEvaluation completes, it clears to white and
/// notifies its own observers.
/// </summary>
public class EatingCanvas : TouchableCanvas
{
	private const float BITE_POSITION_Z_OFFSET = -50.0f;

	[SerializeField] private CanvasEvaluation m_Evaluation = null;
	[SerializeField] private bool m_AllowTouches = true;

	public CanvasEvaluation Evaluation
	{
		get
		{
			return m_Evaluation;
		}
	}

	/// <summary>
	/// Called for monobehaviour lifecycle initialization
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (m_Evaluation != null)
		{
			m_Evaluation.RegisterObserver(this);
		}

		// Starts fully transparent.
		base.Clear(new Color(0.0f, 0.0f, 0.0f, 0.0f));
	}

	/// <summary>
	/// Called for monobehaviour lifecycle destruction
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_Evaluation != null)
		{
			m_Evaluation.UnregisterObserver(this);
			m_Evaluation = null;
		}
	}

	/// <summary>
	/// Performs a bite from the beginning given position to the end given position.
	/// Returns true IF every sample (maybe not the middle points, however, check points are included) has been bitten, AND it completes the brush being held down
	/// </summary>
	/// <param name="biteBeginPosition">Bite begin position.</param>
	/// <param name="biteEndPosition">Bite end position.</param>
	public bool Eat(Vector3 biteBeginPosition, Vector3 biteEndPosition)
	{
		// Both ends share one z, so conversion and hit tests see them in the same plane whatever z
		// the caller passes.
		biteBeginPosition.z = BITE_POSITION_Z_OFFSET;
		biteEndPosition.z = BITE_POSITION_Z_OFFSET;

		bool resultInBounds = true;
		Vector3 startPoint = this.WorldPositionToTexturePosition(biteBeginPosition, CameraManager.Instance.MainCamera, out resultInBounds);
		Vector3 endPoint = this.WorldPositionToTexturePosition(biteEndPosition, CameraManager.Instance.MainCamera, out resultInBounds);
		this.RenderLine(startPoint, endPoint);

		// The result comes from m_Evaluation alone, which must be assigned by now.
		return m_Evaluation.TestHits(biteBeginPosition, biteEndPosition);
	}

	/// <summary>
	/// Called when a touch begans on this canvas, with this touchable's camera.
	/// Make all other touchables ignore subsequent touch calls by returning true.
	/// </summary>
	/// <param name="evt">The touch this view is being notified about.</param>
	/// <returns>True IF touchable can absorb an its touch event, false otherwise.</returns>
	public override bool OnTouchBegan(TouchEvent evt)
	{
		Vector3 biteWorldPositionBegin = CameraManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(evt.position.x, evt.position.y, 0.0f));
		// A touch bites a single point. When touches are off or nothing is hit, it returns false
		// so other touchables can take the touch.
		if (!m_AllowTouches || !this.Eat(biteWorldPositionBegin, biteWorldPositionBegin))
		{
			return false;
		}
		else
		{
			return base.OnTouchBegan(evt);
		}
	}

	/// <summary>
	/// Called when a touch moves on this canvas, with this touchable's camera.
	/// </summary>
	/// <param name="evt">The touch this view is being notified about.</param>
	public override void OnTouchMoved(TouchEvent evt)
	{
	}

	/// <summary>
	/// Called when a subject is notifying its observers of a given event.
	/// </summary>
	/// <param name="subject">Subject.</param>
	/// <param name="args">Arguments.</param>
	public override void OnNotify(ISubject subject, System.Object args)
	{
		base.OnNotify(subject, args);
		// Reacts only to its own evaluation, and only once that evaluation is complete, then
		// forwards it to observers.
		if (subject as CanvasEvaluation == m_Evaluation && m_Evaluation.IsCompleted)
		{
			this.Clear(Color.white);

            // Tell the world
            this.NotifyObservers(subject);
        }
	}
}
