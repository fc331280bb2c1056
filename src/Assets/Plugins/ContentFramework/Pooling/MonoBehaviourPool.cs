/*
 * Hands out clones of one prefab component and takes them back, moving each between a free list
 * and an in-use list. Initialize must run first, since it sets the prefab, the anchor and the
 * optional per-clone callback that PopulatePool relies on. GetFromPool tops the free list back up
 * to one item whenever taking an item empties it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MonoBehaviourPool<T> where T : MonoBehaviour
{
	public List<T> ItemsInPool
	{
		get{ return m_ItemsInPool; }
	}
	protected List<T> m_ItemsInPool = new List<T>();
	protected List<T> m_ItemsInUse = new List<T>();

	private Action<T> m_OnItemAddedToPool = null;

	private T m_BaseItem = null;
	private Transform m_PoolAnchor = null;

	public void Initialize( T baseItem, Transform poolAnchor, Action<T> onItemAddedToPool = null )
	{
		m_BaseItem = baseItem;
		m_PoolAnchor = poolAnchor;
		m_OnItemAddedToPool = onItemAddedToPool;
	}

	public void Initialize( T baseItem, Transform poolAnchor, int numItemsToCreate, Action<T> onItemAddedToPool = null )
	{
		Initialize( baseItem, poolAnchor, onItemAddedToPool );
		PopulatePool( numItemsToCreate );
	}

	public T GetFromPool()
	{
		T item = null;
		// Returns null when the free list is empty, for example if nothing was ever populated or
		// the prefab is null.
		if( m_ItemsInPool.Count > 0 )
		{
			item = m_ItemsInPool[ 0 ];
			item.transform.parent = m_PoolAnchor;
			m_ItemsInUse.Add( m_ItemsInPool[ 0 ] );
			m_ItemsInPool.RemoveAt( 0 );

			if( m_ItemsInPool.Count < 1 )
			{
				PopulatePool( 1 );
			}
		}

		return item;
	}

	public void ReturnToPool( T item )
	{
		// Items this pool did not hand out, or items returned twice, are ignored.
		if( m_ItemsInUse.Contains( item ) )
		{
			m_ItemsInUse.Remove( item );
			m_ItemsInPool.Add( item );
			item.transform.parent = m_PoolAnchor;
			item.transform.localPosition = Vector3.zero;
		}
	}

	public void PopulatePool( int amount )
	{
		if( m_BaseItem != null )
		{
			for( int ii = 0; ii < amount; ++ii )
			{
				T item = MonoBehaviour.Instantiate( m_BaseItem ) as T;
				item.name = m_BaseItem.name;
				item.transform.parent = m_PoolAnchor;
				item.transform.localPosition = Vector3.zero;

				m_ItemsInPool.Add( item );

				if( m_OnItemAddedToPool != null )
				{
					m_OnItemAddedToPool( item );
				}
			}
		}
	}
}
