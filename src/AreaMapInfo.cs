/*
 * Holds the map layout of one area parsed from JSON: CreateAreaInfo loads the first entry of the
 * AreaMapInfo array and tags it with the given area ID, and DeleteInfo clears both. Every getter
 * returns a neutral default (empty name, zero or unit vectors, zero counts) while no area is
 * loaded. Landmarks are positions keyed by place ID. Each path links two place IDs with a distance
 * and rotation, and its start point is the landmark of its from ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LandmarkInfo
{
	public int placeid;

	public float xpos;

	public float ypos;
}

public class PathInfo
{
	public int fromid;

	public int toid;

	public float dist;

	public float rot;
}

public class AreaMapInfo
{
	public class AreaInfo
	{
		public int id;

		public string maptex;

		public float sizex;

		public float sizey;

		public float scalex;

		public float scaley;

		public LandmarkInfo[] landmarks;

		public PathInfo[] path;
	}

	private int _currentID;

	private AreaMapInfo.AreaInfo _currentInfo;

	public AreaMapInfo()
	{
		this._currentID = -1;
		this._currentInfo = null;
		this._currentInfo = null;
	}

	/// <summary>
	/// Only the first list entry is read; if the key is missing or the list is empty, the
	/// previously loaded area stays current.
	/// </summary>
	public void CreateAreaInfo(int areaID, string jsonData)
	{
		Dictionary<string, object> root = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
		if (root.ContainsKey("AreaMapInfo"))
		{
			List<object> infoList = root["AreaMapInfo"] as List<object>;
			int i = 0;
			while (i < infoList.Count)
			{
				Dictionary<string, object> infoData = infoList[i] as Dictionary<string, object>;
				this._currentInfo = new AreaMapInfo.AreaInfo();
				MiniJSON.Json.ToObject(this._currentInfo, infoData);
				this._currentID = areaID;
				break;
			}
		}
	}

	public void DeleteInfo()
	{
		this._currentInfo = null;
		this._currentID = -1;
	}

	public string GetMapTextureName()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return string.Empty;
		}
		return this._currentInfo.maptex;
	}

	public Vector3 GetMapSize()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.zero;
		}
		return new Vector3(this._currentInfo.sizex, this._currentInfo.sizey, 1f);
	}

	public Vector3 GetMapScale()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.one;
		}
		return new Vector3(this._currentInfo.scalex, this._currentInfo.scaley, 1f);
	}

	public int GetLandmarkNum()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return 0;
		}
		return this._currentInfo.landmarks.Length;
	}

	/// <summary>
	/// Linear search by place ID; an unknown ID gives Vector3.zero, the same value as a landmark
	/// placed at the origin.
	/// </summary>
	public Vector3 GetLandmarkPos(int id)
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.zero;
		}
		LandmarkInfo[] landmarks = this._currentInfo.landmarks;
		for (int i = 0; i < landmarks.Length; i++)
		{
			LandmarkInfo landmarkInfo = landmarks[i];
			if (landmarkInfo.placeid == id)
			{
				return new Vector3(landmarkInfo.xpos, landmarkInfo.ypos, 0f);
			}
		}
		return Vector3.zero;
	}

	public int GetPathNum()
	{
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return 0;
		}
		return this._currentInfo.path.Length;
	}

	/// <summary>
	/// Matches fromid and toid in that direction only: a path stored from 1 to 2 is not found for
	/// (2, 1).
	/// </summary>
	public Vector3 GetPathInfo(int fromID, int toID, out float dist, out float rot)
	{
		dist = 0f;
		rot = 0f;
		if (this._currentID < 0 || this._currentInfo == null)
		{
			return Vector3.zero;
		}
		PathInfo[] path = this._currentInfo.path;
		for (int i = 0; i < path.Length; i++)
		{
			PathInfo pathInfo = path[i];
			if (pathInfo.fromid == fromID && pathInfo.toid == toID)
			{
				dist = pathInfo.dist;
				rot = pathInfo.rot;
				return this.GetLandmarkPos(fromID);
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Reads a path by array position, for iterating up to GetPathNum; an index at or past the end
	/// leaves all outputs zero.
	/// </summary>
	public Vector3 GetPathInfo(int idx, out float dist, out float rot, out int fromID, out int toID)
	{
		dist = 0f;
		rot = 0f;
		fromID = 0;
		toID = 0;
		if (this._currentID < 0 || this._currentInfo == null || idx >= this._currentInfo.path.Length)
		{
			return Vector3.zero;
		}
		PathInfo pathInfo = this._currentInfo.path[idx];
		dist = pathInfo.dist;
		rot = pathInfo.rot;
		fromID = pathInfo.fromid;
		toID = pathInfo.toid;
		return this.GetLandmarkPos(pathInfo.fromid);
	}
}
