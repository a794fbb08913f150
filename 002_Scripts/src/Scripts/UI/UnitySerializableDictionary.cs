using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary that Unity can serialize: subclass it with fixed types (Unity serializes no generic class). Its keys and values
/// are kept in two serialized lists, side by side, so the inspector sets them and a copied object keeps them.
/// </summary>
[Serializable]
public class UnitySerializableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
	[SerializeField] private List<TKey> m_keys = new List<TKey>();
	[SerializeField] private List<TValue> m_values = new List<TValue>();

	public TValue this[TKey key]
	{
		get
		{
			int index = index_of(key);
			if (index < 0)
				throw new KeyNotFoundException("The key '" + key + "' is not in the dictionary.");
			return m_values[index];
		}
	}

	public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
	{
		int count = Math.Min(m_keys.Count, m_values.Count);
		for (int i = 0; i < count; i++)
			yield return new KeyValuePair<TKey, TValue>(m_keys[i], m_values[i]);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	private int index_of(TKey key)
	{
		int index = m_keys.IndexOf(key);
		return index < m_values.Count ? index : -1;
	}
}
