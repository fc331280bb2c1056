using System;

namespace Utilities
{
	/// <summary>
	/// Key and value that the inspector can serialize; EditableSerializableDictionary stores its entries as these.
	/// Subclass it with concrete types (e.g. StringStringPair) so the pair can be serialized.
	/// </summary>
	[Serializable]
	public class SerializableKeyValuePair<TKey, TValue>
	{
		public TKey Key;
		public TValue Value;

		public SerializableKeyValuePair()
		{
		}
	}
}
