// Stands in for the NGUI library: its helper functions.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild (GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab under the parent, at its origin with unit scale, on its layer.</summary>
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null) Attach(parent, go);
		return go;
	}

	static void Attach (GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>Unparents a game object first, so its parent's child list drops it at once.</summary>
	public static void Destroy (Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static T FindInParents<T> (GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>One hidden object kept across scenes, carrying a blank component (missing art).</summary>
	internal static T MakeBlank<T> (string name) where T : Component
	{
		GameObject go = new GameObject(name);
		Object.DontDestroyOnLoad(go);
		go.SetActive(false);
		return go.AddComponent<T>();
	}
}
