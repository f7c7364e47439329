/*
 * Static helpers for a once-a-day share reward and for picking an ad provider. ShareToWechat sets
 * the share text, link and icon and shares directly; on status 200 the callback asks a server for
 * its date, and GetDiamondByShare grants 40 diamonds and records the day only when that date
 * equals the device date and no reward was taken that day. fromTitleScene picks which object hosts
 * the coroutine and whether the grant is static or goes through DataControl.Instance with a tip
 * and red-dot refresh.
 */
using UnityEngine;
using System.Collections;
using HighWind.Platform;
using System;
using System.Collections.Generic;

public class GlobalUtils {
    public enum AD_type {
        None,
        AdMob,
        GDT
    }

    /// <summary>
    /// Example: 2024-03-05 gives 2024 * 366 + 3 * 31 + 5 = 740882; within one year, a later date
    /// always gives a larger number.
    /// </summary>
    public static int GetDay(int year, int month, int day)
    {
        return year * 366 + month * 31 + day;
    }

    public static bool CanGetDiamondByShare()
    {
        // English players never get the share reward.
        if (Localization.language == "English")
            return false;
        var dt = DateTime.Today;
        int today = GlobalUtils.GetDay(dt.Year, dt.Month, dt.Day);
        return today > DataControl.GetLastShareDay();
    }
    private static void GetDiamondByShare(bool fromTitleScene)
    {
        DateTime dt = DateTime.Today;
        int today = GlobalUtils.GetDay(dt.Year, dt.Month, dt.Day);
        DataControl.SetLastShareDay(today);
        if (fromTitleScene) {
            DataControl.AddDiamondDirect(40);
        }
        else {
            DataControl.Instance.AddDiamond(40);
            Utils.Instance.ShowTip(Localization.Get("tip_got_diamond_40"), 0);
            OptionControl.Instance.RefreshShareRedDot();
        }
    }

    private static IEnumerator GetTime(bool fromTitleScene) {
        Debug.Log("开始请求服务器");
        WWW www = new WWW("http://203.0.113.20/checkday.php");
        yield return www; 
        if (www.isDone && string.IsNullOrEmpty(www.error)) {

            JSONObject jsonResponse = new JSONObject(www.text);

            DateTime sDate = DateTime.Today;

            // All three fields must be present and equal the device's date, and
            // CanGetDiamondByShare is checked again before granting.
            if (jsonResponse.HasField("year") && jsonResponse.HasField("month") && jsonResponse.HasField("day") && jsonResponse.GetField("year").n == sDate.Year && jsonResponse.GetField("month").n == sDate.Month && jsonResponse.GetField("day").n == sDate.Day && CanGetDiamondByShare()) {
                GetDiamondByShare(fromTitleScene);
            }
        }
        yield return www;
    }

    private static void CheckTimeByServer(bool fromTitleScene) {
        if (fromTitleScene) {
            // The coroutine runs on TitleControl.Instance in the title scene and on
            // DataControl.Instance elsewhere, so that object must exist.
            TitleControl.Instance.StartCoroutine(GetTime(fromTitleScene));
        }
        else {
            DataControl.Instance.StartCoroutine(GetTime(fromTitleScene));
        }
    }

    private static void Share(bool fromTitleScene)
    {
        Social.ShareDelegate shareDelegate = delegate (Platform platform, int stCode, string errorMsg) {
            if (stCode == 200) {
                Debug.Log("直接分享");
                bool canGetDiamond = CanGetDiamondByShare();
                if (canGetDiamond) {
                    string getTimeMethods = null;
                    // getTimeMethods is null here, so the server date check is used rather than an
                    // immediate grant.
                    if (getTimeMethods == null || getTimeMethods == "0") {
                        CheckTimeByServer(fromTitleScene);
                    }
                    else {
                        GetDiamondByShare(fromTitleScene);
                    }
                }
                Umeng.Analytics.Event("share_wechat");
            }
            else {
                Debug.Log("直接分享" + errorMsg);
            }
        };

        string shareUrl = null;
        // shareUrl starts null, so the link comes from the language: one page for English, another
        // for Chinese, and it stays null for any other language.
        if (shareUrl == null || shareUrl == "0") {
            if (Localization.language == "English") {
                shareUrl = "https://itunes.apple.com/us/app/morgul-the-endless-dungeon/id1090789466?l=zh&ls=1&mt=8";
            } else if (Localization.language == "Chinese")
            {
                shareUrl = "https://www.taptap.com/app/15386";
            }
        }
        string shareText = null;
        if (shareText == null || shareText == "0") {
            shareText = "魔窟之中, 无尽轮回。taptap 编辑推荐游戏";
        }
        string localIconPath = string.Concat(Application.streamingAssetsPath , "/icon.png");
        Social.SetPlatformShareContent(Platform.WEIXIN_CIRCLE, string.Empty, localIconPath, shareText, shareUrl);
        Social.SetTargetUrl(shareUrl);
        Social.DirectShare(Platform.WEIXIN_CIRCLE, string.Empty, localIconPath, shareDelegate);
    }

    public static void ShareToWechat(bool fromTitleScene) {
        Share(fromTitleScene);
    }

    public static AD_type GetAdType()
    {
        AD_type adType = AD_type.AdMob;
        string openAdFromServer = null;
        if (openAdFromServer == null || openAdFromServer == "0")
        {
            // Random.Range with ints excludes the upper bound, so this yields 1 or 2, meaning
            // AdMob or GDT and never None.
            adType = (AD_type)UnityEngine.Random.Range(1, 3);
        }
        else if (openAdFromServer == "1")
        {
            adType = AD_type.AdMob;
        }
        else if (openAdFromServer == "2")
        {
            adType = AD_type.GDT;
        }
        return adType;
    }
}
