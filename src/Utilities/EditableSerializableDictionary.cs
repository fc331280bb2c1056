using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

//making it so we can actually edit and view the Dictionary (since it isn't shown in Unity anyway)
//
//since we can't compile + run both UnityEngine stuff (for editor utilities) and stuff meant to be used in AS3 (only the serializable and dictionary parts), we move the editable parts here
namespace Utilities
{
	[Serializable] public class EditableSerializableDictionary<TKey, TValue, TKeyValuePair> : IDictionary<TKey, TValue>, ISerializationCallbackReceiver where TKeyValuePair : SerializableKeyValuePair<TKey, TValue>, new()
	{
		private Dictionary<TKey, TValue> m_Dictionary = new Dictionary<TKey, TValue>();
		
		[SerializeField]
		protected List<TKeyValuePair> m_KeyValuePairList = new List<TKeyValuePair>();
	
		public TValue this[TKey index]
		{
			get { return m_Dictionary[index]; }
			set { m_Dictionary[index] = value; }
		}
	
		public ICollection<TKey> Keys { get { return m_Dictionary.Keys; } }
		public ICollection<TValue> Values { get { return m_Dictionary.Values; } }
		public int Count { get { return m_Dictionary.Count; } }
		public bool IsReadOnly { get { return false; } }
	
		public void OnBeforeSerialize()
		{
			// make list of serializable structs out of dictionary
			m_KeyValuePairList.Clear();
			
			foreach (var item in this)
			{
				TKeyValuePair keyValuePair = new TKeyValuePair();
				keyValuePair.Key = item.Key;
				keyValuePair.Value = item.Value;
				
				m_KeyValuePairList.Add(keyValuePair);
			}
		}
	
		public virtual void OnAfterDeserialize()
		{
			m_Dictionary.Clear();
			
			// make dictionary out of serializable structs
			for (int i = 0; i < m_KeyValuePairList.Count; i++)
				if (!m_Dictionary.ContainsKey(m_KeyValuePairList[i].Key))
					m_Dictionary.Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
		}

		/// <summary>
		/// Adds a duplicate entry of an enum-keyed dictionary under the first free key from the one given, counting up.
		/// </summary>
		protected void AddUnderFreeKey(int key, TValue value)
		{
			while (m_Dictionary.ContainsKey((TKey)Enum.ToObject(typeof(TKey), key)))
				key++;
			m_Dictionary.Add((TKey)Enum.ToObject(typeof(TKey), key), value);
		}
		
		#region Proxy calls
		
		public void Add(TKey key, TValue value)
		{
			m_Dictionary.Add(key, value);
		}
	
		public bool ContainsKey(TKey key)
		{
			return m_Dictionary.ContainsKey(key);
		}
	
		public bool Remove(TKey key)
		{
			return m_Dictionary.Remove(key);
		}
	
		public bool TryGetValue(TKey key, out TValue value)
		{
			return m_Dictionary.TryGetValue(key, out value);
		}
	
		public void Add(KeyValuePair<TKey, TValue> item)
		{
			m_Dictionary.Add(item.Key, item.Value);
		}
	
		public void Clear()
		{
			m_Dictionary.Clear();
		}
	
		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return ((IDictionary)m_Dictionary).Contains(item);
		}
	
		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			((ICollection)m_Dictionary).CopyTo(array, arrayIndex);
		}
	
		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			return m_Dictionary.Remove(item.Key);
		}
	
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return (IEnumerator<KeyValuePair<TKey, TValue>>)m_Dictionary.GetEnumerator();
		}
	
		IEnumerator IEnumerable.GetEnumerator()
		{
			return (IEnumerator)m_Dictionary.GetEnumerator();
		}
	
		#endregion
	}
}
