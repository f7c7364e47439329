/*
 * Runs the dialogs where the player enters a name and an identity code. Confirming requires both
 * fields and runs ChenMiDataManager.Check, then CheckSFZAsyc posts the pair with a fresh uuid to a
 * server. A reply with code 0 makes OnCheckedSfz store the name, code and birthday, close both
 * dialogs and have Chenmi recompute and recheck age; other outcomes show a tip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System;
public class ChenMiUI : MonoBehaviour {

    public GameObject _fangchenmi_dlg;
    public GameObject _editinfo_dlg;
    public UIInput _realname;
    public UIInput _shenfenzheng;

    public GameObject _tip_obj;

    public Chenmi _chenmi_control;
    // Use this for initialization
    void Start () {
        // The prompt opens after five seconds only while no code is stored, so a saved code
        // suppresses it on later runs.
        if (string.IsNullOrEmpty(ChenMiDataManager.GetShenFenZheng()))
            Invoke("ShowFangChenMi", 5);
	}
	
	// Update is called once per frame
	void Update () { 
	}

    public void ShowFangChenMi()
    {
        if(_fangchenmi_dlg != null)
            _fangchenmi_dlg.SetActive(true);
    }

    public void CloseFangChenMi()
    {
        if (_fangchenmi_dlg != null)
            _fangchenmi_dlg.SetActive(false);
    }

    public void ShowEditInfo()
    {
        _editinfo_dlg.SetActive(true);
        _realname.value = ChenMiDataManager.GetRealName();
        _shenfenzheng.value = ChenMiDataManager.GetShenFenZheng();
    }

    public void CloseEditInfo()
    {
        _editinfo_dlg.SetActive(false);
    }
    /// <summary>
    /// Passes orig to MyEncrpt.DESEncrypt with the UTF-8 bytes of key and appsecret.
    /// </summary>
    public static byte[] GetRawPost(byte[] orig) {
        string key = "CHANGEME";//密钥
        string appsecret = string.Empty;
        return MyEncrpt.DESEncrypt(orig, Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(appsecret));
    }


    public void CheckSFZ(string realname, string sfz)
    {
        StartCoroutine(CheckSFZAsyc(realname, sfz));
    }

    public IEnumerator CheckSFZAsyc(string real_name, string sfz)
    {
        string url_base = "https://203.0.113.10/rpgServer/public/index.php/index/";
        string _url = url_base + "sfzauth/checksfz_morgul";
        WWWForm _wForm = new WWWForm();

        _wForm.AddField("uuid", Guid.NewGuid().ToString());
        _wForm.AddField("realname", real_name);
        _wForm.AddField("sfz", sfz);

        _wForm.AddField("appid", "YOUR_APP_ID");

        Dictionary<string, string> header = new Dictionary<string, string>();
        WWW postData = new WWW(_url, _wForm.data, header);
        yield return postData;
        // A transport error only logs, without calling OnCheckedSfz, so no tip appears and the
        // dialog stays open.
        if (postData.error != null) {
            Debug.Log(postData.error);
            Debug.Log(postData.text);
        }
        else {
            Debug.Log(postData.text);
            JSONObject js = new JSONObject(postData.text);

            bool is_success = false;
            // A reply lacking code, or with any nonzero code, takes the failure path.
            if (js.HasField("code") && js["code"].n == 0) {
                OnCheckedSfz(true, real_name, sfz);
                is_success = true;
            }
            if(!is_success)
                OnCheckedSfz(false, real_name, sfz);
        }
    }

    public void OnClickConfirmEditInfo()
    {
        if(string.IsNullOrEmpty(_realname.value) || string.IsNullOrEmpty(_shenfenzheng.value))
        {
            // Each tip is instantiated under the dialog's parent and reset to unit scale before
            // its text is set.
            var tip = Instantiate(_tip_obj, _editinfo_dlg.transform.parent).GetComponent<TipControl>();
            tip.transform.localScale = Vector3.one;
            tip.Setup("信息不能为空");
        }
        else
        {
            if(ChenMiDataManager.Check(_shenfenzheng.value))
            {
                CheckSFZ(_realname.value, _shenfenzheng.value);
            }
            else
            {
                var tip = Instantiate(_tip_obj, _editinfo_dlg.transform.parent).GetComponent<TipControl>();
                tip.transform.localScale = Vector3.one;
                tip.Setup("请输入正确的姓名和身份证号");
            }
        }
    }

    private void OnCheckedSfz(bool is_success, string real_name, string sfz)
    {
        if (is_success)
        {
            ChenMiDataManager.SetRealName(real_name);
            ChenMiDataManager.SetShenFenZheng(sfz);
            // Example: a code whose date characters are 20000101 gives 2000 * 366 + 1 = 732001,
            // the same day-number form Chenmi uses for today.
            DateTime birth = DateTime.ParseExact(sfz.Substring(6, 8), "yyyyMMdd", null);
            ChenMiDataManager.SetBirthDay(birth.Year * 366 + birth.DayOfYear);

            var tip = Instantiate(_tip_obj, _editinfo_dlg.transform.parent).GetComponent<TipControl>();
            tip.transform.localScale = Vector3.one;
            tip.Setup("填写成功，感谢您的配合！");

            // SetAge recomputes age from the new birthday; the CheckAge call below reads age on
            // Chenmi.Instance, so it sees the update when that is the same object.
            if(_chenmi_control != null)
            {
                _chenmi_control.SetAge();
                _chenmi_control.Hide();
            }

            CloseEditInfo();
            CloseFangChenMi();

            Chenmi.Instance.CheckAge();
        }
        else
        {
            var tip = Instantiate(_tip_obj, _editinfo_dlg.transform.parent).GetComponent<TipControl>();
            tip.transform.localScale = Vector3.one;
            tip.Setup("请输入正确的姓名和身份证号");
        }
    }
}
