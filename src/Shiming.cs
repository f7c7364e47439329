/*
 * Panel that checks a name and an 18-character code typed by the player and records the result.
 * OnConfirmClicked reads the input labels, requires both CheckName and Check to pass, stores the
 * outcome with SetShenfenPass and shows a confirm panel with a message. OnClosePanelClicked hides
 * that panel and, only if the stored flag is true, the whole object. Check uses the same date and
 * weighted-digit tests as ChenMiDataManager, but here ValidBirthday also saves the birthday day
 * number when the check digit matches.
 */
using UnityEngine;
using System.Linq;
using System;

public class Shiming : MonoBehaviour { 
    public static Shiming Instance;
    public UIInput _name_input;
    public UIInput _code_input;
    public GameObject _confirm_panel;
    public UILabel _confirm_lable;
    public UILabel _confirm_state;
    public GameObject _confirm_btn;


    private readonly int[] _factors = new[] { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };
    private readonly int[] _codes = new[] { 1, 0, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
    /// <summary>
    /// Instance is set in the constructor, so it points at the most recently constructed Shiming.
    /// </summary>
    public Shiming()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnConfirmClicked()
    {
        string name = _name_input.label.text;
        string code = _code_input.label.text;
        if(CheckName(name) && Check(code))
        {
            ChenMiDataManager.SetShenfenPass(true);
            _confirm_panel.SetActive(true);
            _confirm_btn.SetActive(true);
            _confirm_lable.text = "验证通过。";
            _confirm_state.text = "确定";
        }
        else
        {
            ChenMiDataManager.SetShenfenPass(false);
            _confirm_panel.SetActive(true);
            _confirm_btn.SetActive(true);
            _confirm_lable.text = "请输入正确的姓名和身份证号。";
            _confirm_state.text = "确定";
        }
    }

    public void OnClosePanelClicked()
    {
        _confirm_panel.SetActive(false);
        if(ChenMiDataManager.IsShenfenPass())
            Hide();
    }


    private bool CheckName(string namestr)
    {
        if (string.IsNullOrEmpty(namestr))
        {
            return false;
        }
        // Only names of 2 to 5 characters go on to the per-character range test below.
        if (namestr.Length < 2 || namestr.Length > 5)
        {
            return false;
        }

        char[] chars = namestr.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if ((chars[i] >= 0x4E00) && (chars[i] <= 171941))
            {
                continue;
            }
            return false;
        }

        return true;
    }
    private bool Check(string idcard)
    {
        if (idcard.Length != 18) { return false; }

        // 验证日期是否正确
        if (ValidBirthday(idcard) == false) { return false; }

        // 验证加权因子
        return ValidateCode(idcard);
    }

    private bool ValidBirthday(string idcard)
    {
        DateTime time;

        string format = idcard.Substring(6, 4) + idcard.Substring(10, 2) + idcard.Substring(12, 2);

        bool canConvert = DateTime.TryParseExact(format, "yyyyMMdd", new System.Globalization.DateTimeFormatInfo(), System.Globalization.DateTimeStyles.AdjustToUniversal, out time);

        if (!canConvert)
        {
            return false;
        }

        string m = time.Month < 10 ? "0" + time.Month : time.Month.ToString();
        string d = time.Day < 10 ? "0" + time.Day : time.Day.ToString();
        if (!time.Year.ToString().Equals(idcard.Substring(6, 4)) || !idcard.Substring(10, 2).Equals(m) || !idcard.Substring(12, 2).Equals(d))
        {
            return false;
        }

        // Example: 2000-03-01, day 61 of a leap year, gives 2000 * 366 + 61 = 732061.
        int second_offset_18 = time.Year * 366 + time.DayOfYear;
        // ValidateCode runs here and again in Check, so the birthday is stored exactly when Check
        // will return true.
        if (ValidateCode(idcard)) { ChenMiDataManager.SetBirthDay(second_offset_18); }
        return true;
    }
    private bool ValidateCode(string idcard)
    {
        int sum = 0;

        char[] chars = idcard.ToCharArray();

        var codes = chars.Select(c => c.ToString()).ToList();

        if (codes[17] == "x" || codes[17] == "X")
        {
            codes[17] = "10";
        }

        for (int i = 0; i < 17; i++)
        {
            int digit;
            if (!int.TryParse(codes[i], out digit)) { return false; }
            sum += _factors[i] * digit;
        }

        // Example: a sum of 213 gives 213 % 11 = 4, and _codes[4] is 8, so the last character must
        // be 8.
        var ret = sum % 11;

        if (codes[17].Equals(_codes[ret].ToString()))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
