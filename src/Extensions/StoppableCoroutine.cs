using UnityEngine;
using System.Collections;

namespace TelraTia.Extensions
{
	/// <summary>
	/// A class that can be used as a coroutine, but can also be stopped
	/// if needed.
	/// </summary>
	public class StoppableCoroutine : IEnumerator
	{
		private bool        m_Stop;
		private IEnumerator m_Enumerator;
		private bool 		m_IsPausable = true;

		/// <summary>
		/// Creates a new instance of <see cref="StoppableCoroutine"/>.
		/// </summary>
		/// 
		/// <param name="monoBehaviour">
		/// The monobehaviour
		/// </param>
		/// 
		/// <param name="enumerator">
		/// The enumerator.
		/// </param>
		public StoppableCoroutine(MonoBehaviour monoBehaviour, IEnumerator enumerator, bool isPausable = true)
		{
			m_Enumerator = enumerator;
			m_IsPausable = isPausable;
			// Unity drives this wrapper rather than the inner enumerator, which is what lets
			// MoveNext apply pausing and stopping.
			monoBehaviour.StartCoroutine(this);
		}

		/// <summary>
		/// Gets the current element in the underlying collection.
		/// </summary>
		/// 
		/// <returns>
		/// The current element.
		/// </returns>
		public object Current
		{
			get
			{
				return m_Enumerator.Current;
			}
		}

		/// <summary>
		/// Advance the enumerator to the next index of the collection.
		/// </summary>
		/// 
		/// <returns>
		/// <c>true</c> if enumerator was successfully advanced to the next element;
		/// <c>false</c> if enumerator reached the end of the collection.
		/// </returns>
		public bool MoveNext()
		{
			// While paused, this returns true without advancing. The coroutine stays alive, and
			// Current keeps returning the inner enumerator's last value.
			if (PauseManager.Instance.IsPaused && m_IsPausable) {
				return !m_Stop;
			} else {
				// The stop flag is checked first, so after Stop the inner enumerator is never
				// advanced again.
				return !m_Stop && m_Enumerator.MoveNext();
			}
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset()
		{
			m_Enumerator.Reset();
		}

		/// <summary>
		/// Stops the currently-running enumerator.
		/// </summary>
		public void Stop()
		{
			// Takes effect at the next MoveNext call, and works while paused as well.
			m_Stop = true;
		}
	}
}
