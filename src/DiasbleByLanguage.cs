using UnityEngine;

/// <summary>
/// Hides this object when the current language matches _disable_language, unless
/// _after_shenhe_enable is set.
/// </summary>
public class DiasbleByLanguage : MonoBehaviour {
	public string _disable_language;
	public bool _after_shenhe_enable; // IOS审核通过后，则完全开启
	
	// Use this for initialization
	void Start () {
		if(Localization.language == _disable_language)
		{
			// This local is fixed at "0", so with _after_shenhe_enable the object is always
			// activated.
			string _shenhe_en = "0";
			
			if(_after_shenhe_enable)
			{
				if(_shenhe_en == null || _shenhe_en == "0")
				{
					gameObject.SetActive(true);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
