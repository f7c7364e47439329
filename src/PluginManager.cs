/*
 * Handles the Android back button and payment calls through Java objects. Two Escape presses
 * within about a second open the quit dialog. A pending pay item is matched against the string
 * later passed to PayResult.
 */
using UnityEngine;

public class PluginManager : MonoBehaviour {
	
	public static PluginManager Instance;
	AndroidJavaObject pluginObject;
	
	/// <summary>
	/// Press counter and a countdown in seconds for detecting a double back press.
	/// </summary>
	int _press_back_time=0;
	float _reset_back_time = 0;
	public GameObject _quit_dlg;
	
	public string className = "com.alreren.morgul2.AlipayFragment";
	
	string _cur_payitem = string.Empty;

	public PluginManager(){
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			_press_back_time++;
			_reset_back_time = 1;
			
			if(_press_back_time >= 2){
				_press_back_time = 0;
				_reset_back_time = 0;
				if(_quit_dlg != null)
					_quit_dlg.SetActive(true);
			}
		}
		
		// The countdown starts at 1 second on each press and resets the counter when it runs out.
		// Presses at 0 s and 0.5 s open the dialog. Presses at 0 s and 1.2 s do not.
		if(_reset_back_time > 0 || _press_back_time > 0){
			_reset_back_time = _reset_back_time - Time.deltaTime;
			if(_reset_back_time <= 0){
				_press_back_time = 0;
			}
		}
	}
	
	public void OnClickAlipay(){
		print("OnClickAlipay");
		AndroidJavaClass jo = new AndroidJavaClass(className);
		pluginObject = jo.CallStatic<AndroidJavaObject>("GetInstance", gameObject.name);
		pluginObject.Call("mypayV2", "item_name", "desc_name", 1);
	}
	
	public void OnClickQuit(){
		Application.Quit();
	}
	
	public void OnClickCloseQuit(){
		_quit_dlg.SetActive(false);
	}
	
	/// <summary>
	/// Remembers payitem so that PayResult can match the reply.
	/// </summary>
	public void OnPay(string payitem, string descname, int cost){
		print("Pay:" + payitem + ":" + cost);
		_cur_payitem = payitem;
		pluginObject = new AndroidJavaObject("com.alipay.sdk.pay.demo.PayDemoActivity");
		pluginObject.Call("mypayV2", _cur_payitem, descname, cost);
	}
	
	/// <summary>
	/// Counts as a purchase only when the result equals the pending item. The item is then cleared,
	/// so a repeated reply does nothing.
	/// </summary>
	public void PayResult(string result){
		if(result == "failed" || _cur_payitem != result){
			return;
		}
		_cur_payitem = string.Empty;
		Utils.Instance.OnBuySuccess(result);
	}
}
