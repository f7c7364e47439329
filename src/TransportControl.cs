/*
 * Runs the teleport dialog: opening it hides map movement and fills a grid with one entry for each
 * map index from 0 to 99, and closing it restores movement. The grid is built only on the first
 * open; later opens just refresh each entry's cleared state.
 */
using UnityEngine;

public class TransportControl : MonoBehaviour {
	public static TransportControl Instance;
	public GameObject _transport_dlg;
	public UIGrid _target_parent;
	public GameObject _target_obj;

	bool _inited;

	public TransportControl() {
		Instance = this;
	}

	void Start() {
	
	}

	void Update() {
	
	}

	public void OnTouchTransport() {
		TouchControl.Instance.ShowMapMoveBtns(false);
		_transport_dlg.SetActive(true);
		InitTargets();
	}

	public void OnCloseTransport() {
		TouchControl.Instance.ShowMapMoveBtns(true);
		_transport_dlg.SetActive(false);
	}

	void RefreshState() {
		TransportTargetControl[] targets = _target_parent.GetComponentsInChildren<TransportTargetControl>();
		foreach(TransportTargetControl target in targets) {
			target.RefreshState();
		}
	}

	void InitTargets() {
		if(_inited) {
			RefreshState();
			return;
		}
		Utils.ClearChildren(_target_parent.transform);
		int step = 1;
		// Entry i is labelled with its map name and the 1-based number i+1, so index 0 shows the
		// name followed by " 1".
		for(int i = 0; i < 100; i += step) {
			GameObject obj = Utils.Instance.QuickInstantiate(_target_obj, _target_parent.transform);
			obj.GetComponent<TransportTargetControl>().Setup(i, MapControl.GetMapName(i) + " " + (i+1));
		}
		StartCoroutine(Utils.Instance.RefreshUIGridAsyc(_target_parent));
		_inited = true;
	}
}
