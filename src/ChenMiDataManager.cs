/*
 * Stores player details and play counters in PlayerPrefs and validates an 18-character code. Each
 * getter and setter pair shares one fixed key, which is how the other classes share this state
 * across sessions. Check fails on the wrong length, then requires characters 6 to 13 to form a
 * real yyyyMMdd date, then requires the last character to match a weighted sum of the first 17
 * digits.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;

public class ChenMiDataManager : MonoBehaviour {

    public static void SetRealName(string name)
    {
        PlayerPrefs.SetString("realname", name);
    }

    public static string GetRealName()
    {
        return PlayerPrefs.GetString("realname", string.Empty);
    }

    public static void SetShenFenZheng(string name)
    {
        PlayerPrefs.SetString("sfz", name);
    }

    public static string GetShenFenZheng()
    {
        return PlayerPrefs.GetString("sfz", string.Empty);
    }

    public static void SetShenfenPass(bool pass)
    {
        PlayerPrefs.SetInt("shenfenpass", pass ? 1 : 0);
    }

    public static bool IsShenfenPass()
    {
        // Stored as an int, 1 for true; a missing key or any other value reads as false.
        return (PlayerPrefs.GetInt("shenfenpass", 0) == 1);
    }

    /// <summary>
    /// 游戏秒
    /// </summary>
    /// <param name="second"></param>
    public static void SetGameSecond(float second)
    {
        PlayerPrefs.SetFloat("gamesecond", second);
    }

    public static float GetGameSecond()
    {
        return PlayerPrefs.GetFloat("gamesecond", 0);
    }

    public static int GetLastGameDay()
    {
        return PlayerPrefs.GetInt("lastgameday", 0);
    }
    public static void SetLastGamehDay(int day)
    {
        PlayerPrefs.SetInt("lastgameday", day);
    }

    /// <summary>
    /// Day number in the year * 366 + day-of-year form that Chenmi.SetAge subtracts from today; a
    /// fixed default is returned when none is stored.
    /// </summary>
    public static int GetBirthDay()
    {
        return PlayerPrefs.GetInt("birthday", 739320);
    }
    public static void SetBirthDay(int day)
    {
        PlayerPrefs.SetInt("birthday", day);
    }


    /// <summary>
    /// Weight applied to each of the first 17 digits by position.
    /// </summary>
    private static readonly int[] _factors = new[] { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };
    /// <summary>
    /// Indexed by sum % 11 to give the expected last character, with 10 standing for X.
    /// </summary>
    private static readonly int[] _codes = new[] { 1, 0, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

    // Use this for initialization
    void Start () { 
	}
	
	// Update is called once per frame
	void Update () { 
	}
    public static bool Check(string idcard)
    {
        if (idcard.Length != 18) { return false; }

        // 验证日期是否正确
        if (ValidBirthday(idcard) == false) { return false; }

        // 验证加权因子
        return ValidateCode(idcard);
    }
    private static bool ValidBirthday(string idcard)
    {
        DateTime time;

        string format = idcard.Substring(6, 4) + idcard.Substring(10, 2) + idcard.Substring(12, 2);

        bool canConvert = DateTime.TryParseExact(format, "yyyyMMdd", new System.Globalization.DateTimeFormatInfo(), System.Globalization.DateTimeStyles.AdjustToUniversal, out time);

        if (!canConvert) {
            return false;
        }

        string m = time.Month < 10 ? "0" + time.Month : time.Month.ToString();
        string d = time.Day < 10 ? "0" + time.Day : time.Day.ToString();
        if (!time.Year.ToString().Equals(idcard.Substring(6, 4)) || !idcard.Substring(10, 2).Equals(m) || !idcard.Substring(12, 2).Equals(d))
        {
            return false;
        }

        return true;
    }
    private static bool ValidateCode(string idcard)
    {
        int sum = 0;

        char[] chars = idcard.ToCharArray();

        var codes = chars.Select(c => c.ToString()).ToList();

        // An x in either case becomes 10 so it can equal the 10 entry of _codes.
        if (codes[17] == "x" || codes[17] == "X") {
            codes[17] = "10";
        }

        for (int i = 0; i < 17; i++) {
            int digit;
            if (!int.TryParse(codes[i], out digit)) { return false; }
            sum += _factors[i] * digit;
        }

        // Example: a weighted sum of 189 gives 189 % 11 = 2, and _codes[2] is 10, so the last
        // character must be X.
        var ret = sum % 11;

        if (codes[17].Equals(_codes[ret].ToString())) {
            return true;
        } else {
            return false;
        }
    }
}
