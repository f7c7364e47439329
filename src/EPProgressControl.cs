/*
 * Drives a vertical fill bar: SetProgress slides the front texture and its UVs by the fraction,
 * and shows the full-bar object at 1 or more.
 */
using UnityEngine;

public class EPProgressControl : MonoBehaviour {

    public UITexture _tex_front;
    public GameObject _tex_full;

    // Use this for initialization
    void Start () {
        _tex_full.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Particle");
    }
    
    // Update is called once per frame
    void Update () {
    }

    public void SetProgress(float percent){
        Rect rect = _tex_front.uvRect;
        // At percent 0.5, the UV offset is -0.5 and the texture moves 27.5 units down, sliding the
        // fill half out.
        rect.y = percent-1;
        _tex_front.uvRect = rect;
        _tex_front.transform.localPosition = new Vector3(0, 55*(percent-1),0);
        if (percent >= 1) {
            _tex_full.SetActive(true);
        }else{
            _tex_full.SetActive(false);
        }
    }
}
