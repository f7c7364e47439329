/*
 * Shared helpers and dialog logic live on one scene component, which stores itself in the static
 * Instance when constructed so that static helpers such as RefreshUITable and RefreshUIGrid can
 * start coroutines on it. Stateless helpers spawn and clear children, convert comma lists, search
 * a hierarchy and shorten large numbers by language. The rest drives UI flows: delayed tips, a
 * review request that grants gift equipment, a diamond store gated by an age check, purchase panel
 * text for pending, failed and successful purchases, and gift card redemption. Redemption checks
 * the code locally, posts it to a server and writes the outcome into a GiftCardResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Utils : MonoBehaviour {

    /// <summary>
    /// Set in the constructor, so it points at the most recently constructed Utils; the static
    /// helpers below dereference it and throw if none exists.
    /// </summary>
    public static Utils Instance;

    public GameObject _tip_dlg;
    /// <summary>
    /// _tip_obj is the prefab cloned for each tip and _tip_dlg is the parent the clones go under.
    /// </summary>
    public GameObject _tip_obj;    

    public GameObject _req_comment_dlg;
    public GameObject _req_comment_equip_dlg;
    public GameObject _buy_diamond_dlg;
    public GameObject _ios6_dlg;
    
    public GameObject _purchase_panel;
    public UILabel _purchase_lable;    
    public UILabel _purchase_state;

    public GameObject _purchase_btn;

    public GameObject _environment;

    /// <summary>
    /// Optional; ShowBuyDiamondDlg checks it for null before calling it.
    /// </summary>
    public ChenMiUI _chenmi_ui;

    void Start()
    {
    }

    public Utils()
    {
        // Assigned in the constructor rather than in Awake, so it is set as soon as Unity
        // constructs the component.
        Instance = this;
    }

	/// <summary>
	/// Clones obj under parent and resets its local scale and position so it sits at the parent's
	/// origin at unit scale whatever the prefab held; only the clone's root takes the parent's
	/// layer, not its children.
	/// </summary>
	public GameObject QuickInstantiate(GameObject obj, Transform parent)
	{
		GameObject go = (GameObject)Instantiate(obj);
		// Assigning transform.parent keeps the world position and rotation, which is why local
		// scale and position are reset right after.
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.layer = parent.gameObject.layer;
		return go;
	}

	public static void ClearChildren(Transform t)
	{
		ClearChildren(t,string.Empty);
	}

	/// <summary>
	/// Children named except are kept; Destroy is deferred to the end of the frame, so childCount
	/// and indices stay stable while the forward loop runs.
	/// </summary>
	public static void ClearChildren(Transform t,string except)
	{
		for( int i =0 ; i<t.childCount ; i++)
		{
			Transform child = t.GetChild(i);
			if(child != t && child.name != except){
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// DestroyImmediate removes each child at once and shrinks childCount, so the loop walks
	/// backward from the last index; a forward loop would skip every other child.
	/// </summary>
	public static void ClearChildrenInEditor(Transform t)
	{
		for( int i = t.childCount - 1 ; i >= 0 ; i--)
		{
			Transform child = t.GetChild(i);
			DestroyImmediate(child.gameObject);
		}
	}

    /// <summary>
    /// Returns at once; with delay 0 the coroutine never yields, so the tip is created before
    /// StartCoroutine returns.
    /// </summary>
    public void ShowTip(string tip, float delay = 0)
    {
        StartCoroutine(ShowTipDelay(tip, delay));
    }

    IEnumerator ShowTipDelay(string tip,float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // Each call adds a new tip object under _tip_dlg, and this method never destroys it.
        GameObject newtip = QuickInstantiate(_tip_obj, _tip_dlg.transform);
        newtip.GetComponent<TipControl>().Setup(tip);
        SoundManager.Instance.PlaySound("tip");
    }

    /// <summary>
    /// Splits on commas: "a,b" gives ["a","b"] and "a,,b" keeps an empty middle entry; empty input
    /// gives an empty list rather than one empty entry.
    /// </summary>
    public static List<string> StringToList( string content )
    {
        List<string> list = new List<string>();
        if (content != string.Empty)
        {
            list.AddRange(content.Split(","[0]));
        }
        return list;
    }

    /// <summary>
    /// Inverse of StringToList: ["a","b"] builds "a,b," and the trailing comma is trimmed to "a,b".
    /// A list holding only one empty string also yields an empty string, which StringToList turns
    /// back into an empty list.
    /// </summary>
    public static string ListToString(List<string> list)
    {
        string content = string.Empty;
        foreach (string item in list)
        {
            content = content + item + ",";
        }
        if (content != string.Empty)
        {
            content = content.Substring(0, content.Length - 1);
        }
        return content;
   }

    //请求刷新UITable 
    public static void RefreshUITable(UITable table)
    {
        // Coroutines need a MonoBehaviour, so this static entry point runs on Instance.
        Instance.StartCoroutine( Instance.RefreshUITableAsyc(table));
    }

    /// <summary>
    /// Requires a UIScrollView on the table's direct parent, since GetComponent is dereferenced
    /// unchecked. It flags a reposition, scrolls back to the start and sets any vertical bar to 0,
    /// then turns the table off and back on after the frame ends so its enable handling runs again.
    /// </summary>
    public IEnumerator RefreshUITableAsyc(UITable table)
    {
        table.repositionNow = true;
        table.transform.parent.GetComponent<UIScrollView>().ResetPosition();

        if (table.transform.parent.GetComponent<UIScrollView>().verticalScrollBar != null)
            table.transform.parent.GetComponent<UIScrollView>().verticalScrollBar.value = 0;

        table.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        table.gameObject.SetActive(true);
    }

    //请求刷新UIGrid
    public static void RefreshUIGrid(UIGrid grid)
    {
        Instance.StartCoroutine(Instance.RefreshUIGridAsyc(grid));
    }

    //寻找子节点
    public static GameObject FindChild(GameObject parent, string name)
    {
        // Depth first: each child is compared by name and then its whole subtree is searched
        // before the next sibling, so the first match in that order wins. parent itself is never
        // compared, inactive children are searched too, and null means no match.
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = FindChild(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Same steps as RefreshUITableAsyc for a UIGrid, with the same requirement that its parent
    /// hold a UIScrollView.
    /// </summary>
    public IEnumerator RefreshUIGridAsyc(UIGrid grid)
    {
        grid.repositionNow = true;
        grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();    

        if( grid.transform.parent.GetComponent<UIScrollView>().verticalScrollBar != null )
            grid.transform.parent.GetComponent<UIScrollView>().verticalScrollBar.value = 0;

        grid.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        grid.gameObject.SetActive(true);
    }

    public void RefreshGO(GameObject go )
    {
        StartCoroutine(RefreshGOAsyc(go));
    }

    /// <summary>
    /// Keeps go hidden for the rest of the frame and enables it after the frame ends, so go and its
    /// children run their enable handling again.
    /// </summary>
    IEnumerator RefreshGOAsyc( GameObject go )
    {
        go.SetActive(false);
        yield return new WaitForEndOfFrame();
        go.SetActive(true);
    }

    //设置层级递归
    public void SetLayerRecursive( GameObject go, string layername)
    {
        // This overload skips inactive children, so they keep their old layer; go itself is
        // included.
        Transform[] trans = go.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; ++i)
        {
            trans[i].gameObject.layer = LayerMask.NameToLayer(layername);
        }
    }

    //获取大数字字符串表现 如30万，20.5亿
    public static string GetBattleNumberStr( float numb)
    {
        if (Localization.language == "English")
        {
            if (numb > 10000000)
            {
                // For example 25000000 / 1000000 = 25 gives "25.0M".
                return (numb / 1000000).ToString("0.0") + "M";
            }
            else if (numb > 1000000)
            {
                return (numb / 1000000).ToString("0.00") + "M";
            }
            else if (numb > 10000)
            {
                return (numb / 1000).ToString("0.0") + "K";
            }
            else if (numb > 1000)
            {
                return (numb / 1000).ToString("0.00") + "K";
            }
            else
            {
                return numb.ToString("0");
            }
        }
        else
        {
            if (numb > 1000000000)
            {
                // For example 2050000000 / 100000000 = 20.5 gives "20.5亿".
                return (numb / 100000000).ToString("0.0") + "亿";
            }
            else if (numb > 100000000)
            {
                return (numb / 100000000).ToString("0.00") + "亿";
            }
            else if (numb > 100000)
            {
                return (numb / 10000).ToString("0.0") + "万";
            }
            else if (numb > 10000)
            {
                return (numb / 10000).ToString("0.00") + "万";
            }
            else
            {
                // The "0" format rounds, so 9999.6 prints "10000".
                return numb.ToString("0");
            }
        }
    }

    //获取大数字字符串表现 如30万
    public static string GetNumberStr(int numb, bool one_decimal = false)
    {
        if (Localization.language == "English")
        {
            if (numb > 1000000)
            {
                float millions = (float)numb / 1000000;
                return millions.ToString(one_decimal?"0.0":"0.00") + "M";
            }
            else if (numb > 1000)
            {
                float thousands = (float)numb / 1000;
                return thousands.ToString(one_decimal ? "0.0" : "0.00") + "K";
            }
            else
            {
                return numb.ToString();
            }
        }
        else
        {
            if (numb > 10000)
            {
                float tenThousands = (float)numb / 10000;
                return tenThousands.ToString(one_decimal?"0.0":"0.00") + "万";
            }
            else
            {
                return numb.ToString();
            }
        }
    }

    public void ReqComment()
    {
        string channelid = "0";
        if( channelid != null && channelid == "0")
        {
            // The gift dialog is offered only while the gift has been neither received nor shown,
            // and even then only on about 30% of calls.
            if (DataControl.Instance.HasGotCommentGift() == false && DataControl.Instance.HasShowCommentGift() == false
                 && Random.Range(0.0f, 1.0f) < 0.3f ) //每次通关有30%几率出现
            {
                StartCoroutine(ReqCommentEquipAsyc());
            }
        }
    }

    IEnumerator ReqCommentEquipAsyc()
    {
        yield return new WaitForSeconds(1);

        // Marked as shown before the dialog appears, so the check in ReqComment blocks a second
        // offer even if the player never closes it.
        DataControl.Instance.SetHasShowCommentGift();
        _req_comment_equip_dlg.SetActive(true);
    }

    IEnumerator ReqCommentAsyc()
    {
        yield return new WaitForSeconds(0.1f);
        _req_comment_dlg.SetActive(true);
    }

    /// <summary>
    /// Closing the gift dialog grants the gift: it flags the gift as received, calls SendGift after
    /// 1 second by method name (renaming SendGift breaks this silently), and opens the review
    /// dialog 0.1 second later.
    /// </summary>
    public void OnCloseReqCommentEquip()
    {
        DataControl.Instance.SetHasGotCommentGift();
        _req_comment_equip_dlg.SetActive(false);
        Invoke("SendGift", 1);
        StartCoroutine(ReqCommentAsyc());
    }

    public void OnCloseReqComment()
    {
        _req_comment_dlg.SetActive(false);
    }

    public void OnConfirmReqComment()
    {
        // The store page depends on Localization.language; any other language opens nothing but
        // still closes the dialog.
        if( Localization.language == "English" )
        {
            Application.OpenURL("https://itunes.apple.com/us/app/morgul-the-endless-dungeon/idYOUR_APP_ID?l=zh&ls=1&mt=8");
        }
        else if (Localization.language == "Chinese")
        {
            Application.OpenURL("https://itunes.apple.com/cn/app/mo-ku-wu-jin-de-de-xia-cheng/idYOUR_APP_ID?l=zh&ls=1&mt=8");
        }
        
        _req_comment_dlg.SetActive(false);
    }

    private void SendGift()
    {
        // Generates the fixed equipment with id 1 and hands it to DropEquipmentToMap together with
        // MapControl's _player.
        MapControl.Instance.DropEquipmentToMap(EquipmentGenerator.GetInstance().GeneratorFixedEquipmentById(1), MapControl.Instance._player);
    }

    public void OnCloseIos6Dlg()
    {
        _ios6_dlg.SetActive(false);
    }

    private void PrepareProductData()
    {
     
    }

    //钻石商店相关
    public void ShowBuyDiamondDlg()
    {
        if (IsIOS6() )
        {            
            _ios6_dlg.SetActive(true);
        }
        else
        {
            // When the age from Chenmi is under 18, the store stays closed: a tip says minors may
            // not make in-app purchases, and _chenmi_ui shows its edit view if set.
            if (Chenmi.Instance.GetAge() < 18)
            {
                Instance.ShowTip("根据国家规定，未成年人不能进行内购，敬请理解！");
                if (_chenmi_ui != null)
                    _chenmi_ui.ShowEditInfo();               
            }
            else
            {
                _buy_diamond_dlg.SetActive(true);
                PrepareProductData();
            }
        }
    }

    public void OnCloseBuyDiamondDlg()
    {
        _buy_diamond_dlg.SetActive(false);
    }

    /// <summary>
    /// Puts the purchase panel into its connecting state, with the button hidden and the linking
    /// and cancel texts set; OnBuyFailed and OnBuySuccess later bring the button back with result
    /// text.
    /// </summary>
    private void Buy(string productIdentifier)
    {
        _purchase_panel.SetActive(true);
        _purchase_btn.SetActive(false);
        _purchase_lable.text = Localization.Get("ui_linking");
        _purchase_state.text = Localization.Get("ui_cancel");
    }

    void OnBuyFailed()
    {
        _purchase_btn.SetActive(true);
        _purchase_lable.text = Localization.Get("ui_buy_failed");
        _purchase_state.text = Localization.Get("ui_close");
    }

    //购买成功
    public void OnBuySuccess(string productIdentifier)
    {
        _purchase_btn.SetActive(true);
        _purchase_lable.text = Localization.Get("ui_buy_suc");
        _purchase_state.text = Localization.Get("ui_close");

         switch (productIdentifier )
         {
             //钻石1x10
             case "diamond1yuan":
                 Umeng.GA.Pay(1.0, Umeng.GA.PaySource.AppStore, 10);
                 DataControl.Instance.AddDiamond(10);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_10"));
                 break;
             //钻石6x100
             case "diamond6yuan":
                 Umeng.GA.Pay(6.0, Umeng.GA.PaySource.AppStore, 100);
                 DataControl.Instance.AddDiamond(100);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_100"));
                 break;
             //钻石18x500
             case "diamond18yuan":
                 Umeng.GA.Pay(18.0, Umeng.GA.PaySource.AppStore, 500);
                 DataControl.Instance.AddDiamond(500);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_500"));
                 break;
             //钻石88x4000
             case "diamond90yuan":
                 Umeng.GA.Pay(88.0, Umeng.GA.PaySource.AppStore, 4000);
                 DataControl.Instance.AddDiamond(4000);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_4000"));
                 break;

             case "diamond1":
                 Umeng.GA.Pay(1.0, Umeng.GA.PaySource.AppStore, 100);
                 DataControl.Instance.AddDiamond(100);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_10"));
                 break;
             case "diamond3":
                 Umeng.GA.Pay(6, Umeng.GA.PaySource.AppStore, 400);
                 DataControl.Instance.AddDiamond(400);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_100"));
                 break;
             case "diamond8":
                 Umeng.GA.Pay(8.0, Umeng.GA.PaySource.AppStore, 1200);
                 DataControl.Instance.AddDiamond(1200);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_500"));
                 break;
             case "diamond18":
                 Umeng.GA.Pay(18.0, Umeng.GA.PaySource.AppStore, 4000);
                 DataControl.Instance.AddDiamond(4000);
                 Instance.ShowTip(Localization.Get("tip_got_diamond_4000"));
                 break;

             //解锁英雄 刀贼
             case "Rogue":
                 DiamondStoreControl.Instance.UnlockHero_DaoZei();
                 break;
             //解锁英雄 死灵法师
             case "Necromancer":
                 DiamondStoreControl.Instance.UnlockHero_SiLing();
                 break;
             //解锁英雄 花仙子
             case "Chloris":
                 DiamondStoreControl.Instance.UnlockHero_HuaXian();
                 break;
             //解锁英雄 狂战士
             case "Berserker":
                 DiamondStoreControl.Instance.UnlockHero_KuangZhanShi();
                 break;
             //解锁英雄 秘法师
             case "Mage":
                 DiamondStoreControl.Instance.UnlockHero_MiFaShi();
                 break;
             //解锁英雄 赏金猎人
             case "BountyHunter":
                 DiamondStoreControl.Instance.UnlockHero_ShangJin();
                 break;
             //解锁英雄 公主
             case "Princess":
                 DiamondStoreControl.Instance.UnlockHero_GongZhu();
                 break;
             default:                 
                 break;
         }

        // Runs for every id, known or not, so the store display shows current gold and diamonds.
        DiamondStoreControl.Instance.RefreshGoldAndDiamond();
    }
	
	/// <summary>
	/// The ids passed to OnPay must match the case labels in OnBuySuccess, or a completed purchase
	/// credits nothing.
	/// </summary>
	public void OnBuyDiamond_1yuan()
    {
        PluginManager.Instance.OnPay("diamond1yuan", "钻石x10", 1);
    }

    public void OnBuyDiamond_6yuan()
    {
        PluginManager.Instance.OnPay("diamond6yuan", "钻石x100", 6);
    }

    public void OnBuyDiamond_18yuan()
    {
        PluginManager.Instance.OnPay("diamond18yuan", "钻石x500", 18);
    }

    public void OnBuyDiamond_90yuan()
    {
        PluginManager.Instance.OnPay("diamond90yuan", "钻石x4000", 88);
    }

    public void BuyHero(string iap_name)
    {
        StartCoroutine(BuyHeroAsyc(iap_name));
    }

    /// <summary>
    /// Polls every 0.5 seconds until the purchase panel is hidden (OnClosePurchase does that), so a
    /// new purchase waits for the previous panel to close; if it never closes, the coroutine waits
    /// forever.
    /// </summary>
    IEnumerator BuyHeroAsyc(string iap_name)
    {
        PrepareProductData();

        while (_purchase_panel.activeSelf == true)
        {
            yield return new WaitForSeconds(0.5f);
        }

        Buy(iap_name);
    }

    public void OnClosePurchase()
    {
        _purchase_panel.SetActive(false);
        _buy_diamond_dlg.SetActive(false);
    }

    public bool IsIOS6()
    {
        return false;
    }

    /// <summary>
    /// Shows the left fraction of the texture without squashing it: x scale and uv width both
    /// become percent, so 0.4 gives 40% width sampling u from 0 to 0.4. The 0.001 floor keeps the
    /// scale from reaching zero; values above 1 are not clamped.
    /// </summary>
    public static void SetUITexturePercent(UITexture uitex, float percent)
    {
        percent = Mathf.Max(0.001f, percent);
        uitex.transform.localScale = new Vector3(percent, 1, 1);
        uitex.uvRect = new Rect(0, 0, percent, 1);
    }

    public void ShowEnvironment( bool isshow )
    {
        _environment.SetActive(isshow);
    }

    //恢复购买
    public void RestorePurchases()
    {
        // Does nothing in the editor; on a device it only puts the panel into the same connecting
        // state as Buy.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            return;

        _purchase_panel.SetActive(true);
        _purchase_btn.SetActive(false);
        _purchase_lable.text = Localization.Get("ui_linking");
        _purchase_state.text = Localization.Get("ui_cancel");
    }

    /// <summary>
    /// The caller runs this as a coroutine and reads result after it ends. Length is checked before
    /// the prefix is added: "abc12" passes, becomes "m2mabc12", and since code[3] is 'a' the local
    /// check is skipped. "m2m6xyz" has digit 6, so its last two characters "yz" are checked against
    /// used cards.
    /// </summary>
    public IEnumerator CheckGiftCardCode(string code, GiftCardResult result)
    {
        yield return new WaitForSeconds(2);

        if (string.IsNullOrEmpty(code) || code.Length < 5 || code.Length > 30)
        {
            ShowTip(Localization.Get("tip_giftcard_code_failed"));
            yield break;
        }

        //code 格式应该以m2m开头
        if (code.StartsWith("m2m") == false)
        {
            code = code.Insert(0, "m2m");
        }

        //检查本地是否已经使用过 
        //第4位数为礼品卡类型 m1x100 m2x500 m3x4000 
        int subnum = 0;
        // TryParse leaves subnum at 0 for a non-digit, which skips the local check.
        int.TryParse(code[3].ToString(), out subnum);
        if (subnum >= 6)
        { 
            // The last two characters are the key for a used card, the same key the server success
            // path saves for m6 cards.
            string subcode = code.Substring(code.Length - 2);
            if (DataControl.Instance.IsGiftCardUsed(subcode))
            {
                ShowTip(Localization.Get("tip_giftcard_code_failed"));
                yield break;
            }
        }        

        // Yielding the nested coroutine waits for the server step, so result is final when this
        // coroutine ends.
        yield return StartCoroutine(CheckGiftCardCodeFromServer(code, result));
    }
    /// <summary>
    /// Posts card, ostype and devnum as JSON with JSON content type and API version headers.
    /// DATA_SUCCESS sets _success with 100 diamonds by default, overridden by cardtype: m2 gives
    /// 500, m3 gives 4000, and m6 gives 100 and records the card locally. Failure codes show a tip,
    /// and any other rsp_code changes nothing.
    /// </summary>
    IEnumerator CheckGiftCardCodeFromServer(string code, GiftCardResult result)
    {
        // data = { card:"m2m...", ostype:"IOS/ANDROID/WIN", devnum:"phone uniq id" }
        // response =  { rsp_code:"DATA_FAIL/DATA_FAIL_LIMITED/DATA_SUCCESS", rsp_desc:"some desc", cardtype:“m1” }//cardtype 只有DATA_SUCCESS的时候才有
        //DATA_FAIL 礼品卡错误
        //DATA_FAIL_LIMITED 一台iOS设备已经使用过一次
        //DATA_SUCCESS 兑换成功        
        
        WWWForm form = new WWWForm();
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("card", code);
        json.AddField("ostype", "IOS");
        string udid = SystemInfo.deviceUniqueIdentifier;
        // The device identifier goes in devnum, which the server's per-device limit
        // (DATA_FAIL_LIMITED) is keyed on, per the response notes above.
        json.AddField("devnum", udid);

        string jsonbody = json.ToString();

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-Type", "application/json");
        header.Add("Api-Version", "1.0");

        WWW www = null;
        try
        {
			string url = "0";
            if (string.IsNullOrEmpty(url) || url == "0")
            {
                url = "http://www.giftcard-server.example/index.php/index/act";
            }
            // Supplying post data makes WWW send a POST; the body is encoded with
            // Encoding.Default, the platform's default code page.
            www = new WWW(url, System.Text.Encoding.Default.GetBytes(jsonbody), header);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.ToString());
        }
        // Yielding the WWW suspends this coroutine until the request finishes.
        yield return www;

        if (www.error != null)
        {
            Debug.Log("错误:" + www.error);
            ShowTip(Localization.Get("ui_link_failed"));
        }
        else
        {
            Debug.Log(www.text);
            JSONObject jsonResponse = new JSONObject(www.text);
            if (jsonResponse.GetField("rsp_code").str == "DATA_FAIL")
            {
                //错误的礼品卡
                ShowTip(Localization.Get("tip_giftcard_code_failed"));
            }
            else if (jsonResponse.GetField("rsp_code").str == "DATA_FAIL_LIMITED")
            {
                //一台iOS设备已经使用过一次                 
                ShowTip(Localization.Get("tip_giftcard_code_failed"));
            }
            else if (jsonResponse.GetField("rsp_code").str == "DATA_SUCCESS")
            {
                //兑换成功     
                result._success = true;
                // Default used when cardtype is absent or not one of the listed types.
                result._diamond_count = 100;

                if (jsonResponse.HasField("cardtype"))
                {
                    string diamond = jsonResponse.GetField("cardtype").str;
                    switch (diamond)
                    {
                        case "m1":
                            result._diamond_count = 100;
                            break;
                        case "m2":
                            result._diamond_count = 500;
                            break;
                        case "m3":
                            result._diamond_count = 4000;
                            break;
                        case "m6":
                            result._diamond_count = 100;
                            // Saves the same two-character key that CheckGiftCardCode checks for
                            // type digits 6 and up, so this card is rejected locally next time.
                            DataControl.Instance.SaveGiftCardState(code.Substring(code.Length - 2 ));
                            break;
                        default:
                            break;
                    }
                }                
            }
        }
    }
}
