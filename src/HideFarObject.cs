/*
 * Every half second, turns on the small UITextures under this object that lie within 1.6 units of
 * the map player and turns off those farther away. The texture list is taken once in Start.
 */
using UnityEngine;

public class HideFarObject : MonoBehaviour {
    float _refresh_cd;
    UITexture[] _children;
	// Use this for initialization
	void Start () {
        _children = gameObject.transform.GetComponentsInChildren<UITexture>();
	}
	
	// Update is called once per frame
	void Update () {
	   
	}

    void FixedUpdate()
    {
        // Inside FixedUpdate, deltaTime is the fixed step. Subtracting 0.5 instead of zeroing
        // keeps the leftover, so checks stay on a 0.5 s rhythm.
        _refresh_cd += Time.deltaTime;
        if (_refresh_cd >= 0.5f)
        {
            _refresh_cd -= 0.5f;
            if (_children != null)
            {
                foreach (UITexture texture in _children)
                {
                    // Destroyed entries and textures 500 or more wide or high are skipped and keep
                    // their state.
                    if (texture == null || texture.width >= 500 || texture.height >= 500 )
                        continue;

                    if ((texture.transform.position - MapControl.Instance._player.position).magnitude <= 1.6f && texture.enabled == false )
                    {
                        texture.enabled = true;
                    }
                    if ((texture.transform.position - MapControl.Instance._player.position).magnitude > 1.6f && texture.enabled == true )
                    {
                        texture.enabled = false;
                    }

                }
            }
        }
    }
}
