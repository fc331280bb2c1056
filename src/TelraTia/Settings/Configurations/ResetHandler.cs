using System;

namespace TelraTia.Settings.Configurations
{
	/// <summary>
	/// What "reset the game" in the settings does: the game's reset actions, run in order by <see cref="Reset"/>.
	/// </summary>
	public class ResetHandler
	{
		private readonly Action[] m_ResetActions;

		public ResetHandler(params Action[] resetActions)
		{
			m_ResetActions = resetActions ?? new Action[0];
		}

		/// <summary>
		/// Runs the reset actions.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < m_ResetActions.Length; ++i)
			{
				if (m_ResetActions[i] != null)
				{
					m_ResetActions[i]();
				}
			}
		}
	}
}
