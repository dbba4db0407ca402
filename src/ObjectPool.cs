using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps released GameObjects inactive for reuse. Instances come from the create function; an
/// instance handed out again is first reset by the init function from the prefab it must mimic.
/// </summary>
public class ObjectPool
{
	private readonly Func<GameObject> create;
	private readonly Action<GameObject, GameObject> init;
	private readonly Stack<GameObject> released = new Stack<GameObject>();

	public ObjectPool(Func<GameObject> _create, Action<GameObject, GameObject> _init = null)
	{
		create = _create;
		init = _init;
	}

	public GameObject Acquire()
	{
		return Acquire(null);
	}

	/// <summary>
	/// Reuses a released instance, activated and reset by init from _prefab, or creates a new one
	/// when none is left. Released instances destroyed meanwhile (with a scene) are skipped.
	/// </summary>
	public GameObject Acquire(GameObject _prefab)
	{
		while (released.Count > 0)
		{
			GameObject instance = released.Pop();
			if (instance == null)
			{
				continue;
			}

			instance.SetActive(true);
			if (init != null && _prefab != null)
			{
				init(instance, _prefab);
			}
			return instance;
		}
		return create();
	}

	/// <summary>
	/// Deactivates the instance and detaches it from its parent, so it no longer moves or dies
	/// with its holder. An instance already released is not taken twice.
	/// </summary>
	public void Release(GameObject _instance)
	{
		if (_instance == null || released.Contains(_instance))
		{
			return;
		}

		_instance.SetActive(false);
		_instance.transform.SetParent(null);
		released.Push(_instance);
	}

	/// <summary>
	/// Creates _count instances at once and releases them into the pool; nothing when _count is 0
	/// or negative.
	/// </summary>
	public void Fill(int _count)
	{
		for (int i = 0; i < _count; ++i)
		{
			Release(create());
		}
	}

	/// <summary>
	/// As Fill(int), spread over frames with _perFrame instances per frame.
	/// </summary>
	public IEnumerator Fill(int _count, int _perFrame)
	{
		for (int i = 0; i < _count; ++i)
		{
			Release(create());

			if ((i + 1) % _perFrame == 0)
			{
				yield return null;
			}
		}
	}
}
