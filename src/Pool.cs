using System;
using System.Collections.Generic;
using UnityEngine;

// Reuses components whose GameObject went inactive (BPIndicator hides itself when done); the
// factory makes a new one only when none is free.
public class Pool<T> where T : Component
{
	private readonly Func<T> factory;
	private readonly List<T> items = new List<T>();

	public Pool(Func<T> factory)
	{
		this.factory = factory;
	}

	// every item ever made
	public IEnumerable<T> Items
	{
		get { return items; }
	}

	// Activated before it is returned, so a second call in the same frame gets another item.
	public T GetFreeItem()
	{
		foreach (T item in items)
		{
			if (!item.gameObject.activeSelf)
			{
				NGUITools.SetActive(item.gameObject, true);
				return item;
			}
		}
		T created = factory();
		items.Add(created);
		NGUITools.SetActive(created.gameObject, true);
		return created;
	}
}
