namespace TelraTia.CyteTec
{
	/// <summary>
	/// A named notification with its arguments, sent by a <see cref="Subject"/> to its observers
	/// (e.g. <see cref="PelviMex"/> sends ON_PLAY_ANIMATION / ON_ANIMATION_ENDED with { gameObject, clipName }).
	/// </summary>
	public struct sNotification
	{
		#region Public Variables
		/// <summary>The notification's name.</summary>
		public readonly string m_Id;
		/// <summary>The values that come with the notification.</summary>
		public readonly object[] m_Args;
		#endregion

		#region Constructors
		public sNotification(string id, object[] args)
		{
			m_Id = id;
			m_Args = args;
		}
		#endregion

		public override string ToString()
		{
			return m_Id;
		}
	}
}
