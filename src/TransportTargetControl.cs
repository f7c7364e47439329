/*
 * One entry in the teleport list: Setup stores the map index and label, RefreshState dims the
 * entry by cleared progress, and a click travels to that map and closes the dialog.
 */
using UnityEngine;

public class TransportTargetControl : MonoBehaviour {
	int _map_index;
	public UILabel _show_lb;
	public UITexture _bg;

	public TransportTargetControl() {
	}

	void Start() {
	}

	void Update() {
	
	}
	
	public void RefreshState() {
		// Maps up to and including _map_clear are drawn opaque and later ones at half alpha; with
		// _map_clear 4, entries 0 to 4 are solid.
		if(_map_index <= DataControl.Instance._map_clear) {
			_show_lb.color = new Color(0.17f,0.17f,0.17f);
			_bg.color = new Color(1, 1, 1, 1);
		}else {
			_show_lb.color = new Color(0.17f,0.17f,0.17f, 0.5f);
			_bg.color = new Color(1, 1, 1, 0.5f);
		}
	}

	public void Setup(int index, string name) {
		_map_index = index;
		_show_lb.text = name;
		RefreshState();
	}

	public void OnClickSelect() {
		MapControl.Instance.GoToMap(_map_index, true, true);
		TransportControl.Instance.OnCloseTransport();
	}
}
