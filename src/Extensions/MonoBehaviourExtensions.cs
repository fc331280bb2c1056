using UnityEngine;
using System.Collections;

namespace TelraTia.Extensions
{
	/// <summary>
	/// MonoBehaviour extensions for <see cref="StoppableCoroutine"/>.
	/// </summary>
	public static class MonoBehaviourExtensions
	{
		/// <summary>
		/// Starts a coroutine that can be stopped.
		/// </summary>
		/// 
		/// <param name="enumerator">
		/// The coroutine's enumerator.
		/// </param>
		public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour self, IEnumerator enumerator, bool isPausable = true)
		{
			// The coroutine is already running on self when this returns.
			return new StoppableCoroutine(self, enumerator, isPausable);
		}

		/// <summary>
		/// Gets the component from the MonoBehaviour's first enabled parent.
		/// </summary>
		/// 
		/// <typeparam name="T">
		/// The type of component to return.
		/// </typeparam>
		/// 
		/// <returns>
		/// The component.
		/// </returns>
		public static T GetComponentInParent<T>(this MonoBehaviour self) where T : Component
		{
			// The search starts at the parent, so components on self's own GameObject are never
			// returned.
			Transform current = self.transform.parent;
			Object returnComponent = null;

			// Keeps climbing while nothing has been found or the found MonoBehaviour is disabled.
			// If the root is reached, the root's result is returned, whether disabled or null.
			while (current != null && (returnComponent == null || (returnComponent != null && !((returnComponent as MonoBehaviour).enabled)))) {
				returnComponent = current.GetComponent(typeof(T));
				current = current.parent;
			}

			return (returnComponent as T);
		}
	}
}
