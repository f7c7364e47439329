using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The curses of the current dream floor, at most one of each type. Cleared when a floor is built
/// and when the dream is left.
/// </summary>
public class MapBufferManager {
	static MapBufferManager instance;

	List<MapBuffer> _buffers = new List<MapBuffer>();

	public static MapBufferManager GetInstance()
	{
		if (instance == null) {
			instance = new MapBufferManager();
		}
		return instance;
	}

	/// <summary>
	/// Locked buffers are not in force yet, so they do not count.
	/// </summary>
	public bool HasBuffer(MapBuffer.MapBufferType type)
	{
		foreach (MapBuffer buffer in _buffers) {
			if (buffer._type == type && !buffer._lock) {
				return true;
			}
		}
		return false;
	}

	public void ClearBuffer()
	{
		_buffers.Clear();
	}

	/// <summary>
	/// Returns null when a buffer of that type is already held.
	/// </summary>
	public MapBuffer AddBufferWithType(MapBuffer.MapBufferType type)
	{
		foreach (MapBuffer buffer in _buffers) {
			if (buffer._type == type) {
				return null;
			}
		}
		MapBuffer mapBuffer = new MapBuffer();
		mapBuffer._type = type;
		mapBuffer._name = Localization.Get("mapbuffer_name_" + type);
		mapBuffer._desc = Localization.Get("mapbuffer_desc_" + type);
		_buffers.Add(mapBuffer);
		return mapBuffer;
	}

	/// <summary>
	/// Picks one of the types not held yet; returns null when every type is held.
	/// </summary>
	public MapBuffer AddRandomBuffer()
	{
		List<MapBuffer.MapBufferType> types = new List<MapBuffer.MapBufferType>();
		foreach (MapBuffer.MapBufferType type in System.Enum.GetValues(typeof(MapBuffer.MapBufferType))) {
			bool held = false;
			foreach (MapBuffer buffer in _buffers) {
				if (buffer._type == type) {
					held = true;
					break;
				}
			}
			if (!held) {
				types.Add(type);
			}
		}
		if (types.Count == 0) {
			return null;
		}
		return AddBufferWithType(types[Random.Range(0, types.Count)]);
	}

	/// <summary>
	/// Removes one random buffer in force for the rest of the floor and returns it, or null when
	/// none is in force.
	/// </summary>
	public MapBuffer InvalidRandomBuffer()
	{
		List<MapBuffer> active = new List<MapBuffer>();
		foreach (MapBuffer buffer in _buffers) {
			if (!buffer._lock) {
				active.Add(buffer);
			}
		}
		if (active.Count == 0) {
			return null;
		}
		MapBuffer invalid = active[Random.Range(0, active.Count)];
		_buffers.Remove(invalid);
		return invalid;
	}
}
