/*
 * Tracks play time and age and shows a blocking dialog to players under 18. Start turns today into
 * a day number (year * 366 + day of year), resets the stored play seconds when it exceeds the last
 * stored day, and computes age from the stored birthday. While _is_need_check is true, Update adds
 * the elapsed time to the stored total every 10 seconds and shows the dialog if age is below 18.
 */
using UnityEngine;
using System;

public class Chenmi : MonoBehaviour {
    public static Chenmi Instance;
    public UILabel _desc;
    public GameObject _dlg;
    private float _lastUpdate;
    private int _age;
    private DateTime _last_time;
    private bool _closetip;
    public bool _is_need_check = true;
    public Chenmi()
    {
        Instance = this;
    }
    void Awake()
    {
    }
    void Start () {
        DateTime now = DateTime.Now;
        int year = now.Year;
        // 这个偏移量时间按每年366天计算
        int nowSecond = year * 366 + now.DayOfYear;
        int lastDay = ChenMiDataManager.GetLastGameDay();
        // 到了新的一天就记录, 并重置游戏时长

        if (nowSecond > lastDay)
        {
            ChenMiDataManager.SetLastGamehDay(nowSecond);
            ChenMiDataManager.SetGameSecond(0);
        }

        SetAge();
    }

    public void SetAge()
    {

        DateTime now = DateTime.Now;
        int year = now.Year;
        int nowSecond = year * 366 + now.DayOfYear;
        // Example: day 100 of 2024 gives 740884; a birthday of 732001 (2000, day 1) leaves 8883,
        // and 8883 / 366 = 24 by integer division.
        _age = (nowSecond - ChenMiDataManager.GetBirthDay()) / 366;
    }

    public int GetAge()
    {
        return _age;
    }
    // Update is called once per frame
    void Update () {
        if(_is_need_check)
		if (Time.time - _lastUpdate >= 10)
        {
            float gameSecond = ChenMiDataManager.GetGameSecond();
            gameSecond += Time.time - _lastUpdate;
            ChenMiDataManager.SetGameSecond(gameSecond);
            _lastUpdate = Time.time;

            Debug.Log("_age = " + _age);

            if (_age < 18)
            {
                Show();
                _desc.text = "根据国家规定，为保障您的身心健康，您在此时间段不能进行游戏，请您退出游戏，好好休息！";
                _closetip = false;
            }
        }
	}

    public void CheckAge()
    {
        if (_age < 18)
        {
            Show();
            _desc.text = "根据国家规定，为保障您的身心健康，您在此时间段不能进行游戏，请您退出游戏，好好休息！";
            _closetip = false;
        }
    }
    /// <summary>
    /// With _closetip false, confirming calls Application.Quit rather than Hide.
    /// </summary>
    public void OnConfirmClicked()
    {
        if (_closetip)
            Hide();
        else Application.Quit();
    }
    public void Show()
    {
        _dlg.SetActive(true);
    }

    public void Hide()
    {
        _dlg.SetActive(false);
    }
}
