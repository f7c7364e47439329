/*
 * Drives the first-run tutorial as a chain of saved GameProgress steps. The chain runs GameStart1
 * → MoveGuide → FirstGoToDungeon → FirstShowHeroInfoBtn → FirstShowHeroInfoDetail → GuideOver.
 * Start shows the intro scroll, OnHideFirstRun walks the player in, and OnEventOver and
 * OnGuideUIClose branch on the current progress value to open the next guide panel and save the
 * following step. Each handler checks DataControl's progress before acting, so the steps must be
 * saved in this order. The class also shows the scrolling game-clear dialogs and reloads the Start
 * scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuideControl : MonoBehaviour
{
    public static GuideControl Instance;

    // 首次进入游戏
    public GameObject _first_run;
    public GameObject _first_run_content;

    // 移动教学
    public GameObject _player;
    public GameObject _player_draw;
    public EventContent _event_moveguide;

    // 向导图像
    public GameObject _guide_ui;
    public GameObject _guide_ui_move;
    public GameObject _guide_ui_heroinfo1;
    public GameObject _guide_ui_heroinfo2;
    public GameObject _game_clear_dlg;
    public GameObject _game_clear_content;
    public GameObject _game_all_clear_dlg;
    public GameObject _game_all_clear_content;

    public GuideControl()
    {
        // Each construction overwrites the static Instance, so other controllers reach whichever
        // GuideControl was created last.
        Instance = this;
    }

    //---------------------------------------------
    // 初始化
    private void Start()
    {
        // A brand-new game hides the map move buttons and scrolls the intro text upward to local y
        // 800 over 10 seconds.
        if (DataControl.Instance._game_progress == GameProgress.GameStart1)
        {
            TouchControl.Instance.ShowMapMoveBtns(false);

            _first_run.SetActive(true);

            iTween.MoveTo(_first_run_content, iTween.Hash("y", 800, "islocal", true, "time", 10, "easetype", iTween.EaseType.linear));
        }
        else if (DataControl.Instance._game_progress < GameProgress.GuideOver)
        {
            // Any other progress below GuideOver jumps straight to GuideOver, so a half-finished
            // tutorial is not resumed after a reload; this compare relies on the enum's declared
            // order.
            DataControl.Instance.SaveGameProgress(GameProgress.GuideOver);
        }
    }

    // 每一帧
    private void Update()
    {
    }

    // 隐藏首次进入游戏的引导图
    public void OnHideFirstRun()
    {
        // Hands off to a coroutine because the move guide has to wait for the walk-in tween.
        StartCoroutine(GoToMoveGuide());
    }

    // 开始移动引导
    private IEnumerator GoToMoveGuide()
    {
        _first_run.SetActive(false);

        // The progress is saved before the walk-in, so OnEventOver sees MoveGuide when the
        // move-guide event finishes.
        DataControl.Instance.SaveGameProgress(GameProgress.MoveGuide);

        iTween.MoveTo(_player, iTween.Hash("x", 100, "y", 700, "islocal", true, "time", 3, "easetype", iTween.EaseType.easeInOutSine));
        // Waits 2.8 s, just under the 3 s tween, so the player is placed on the map as the walk-in
        // ends.
        yield return new WaitForSeconds(2.8f);

        MapControl.Instance.SetPlayerPos(new Vector2(1, 7));
        // The sprite is forced to alpha 0 and then faded to 1 over 0.5 s, so it reappears at the
        // new map position.
        _player_draw.GetComponent<UIWidget>().alpha = 0f;
        TweenAlpha.Begin(_player_draw.gameObject, 0.5f, 1f);
        EventControl.Instance.ShowEvent(_event_moveguide, null);

        _player_draw.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Runs when an event ends. During MoveGuide it opens the move-guide panel. During MeetVillage,
    /// only the event named tile_npc_cunzhang_firstrun advances progress, but NPC state is
    /// refreshed for any event.
    /// </summary>
    private void OnEventOver(GameObject sender)
    {
        if (DataControl.Instance._game_progress == GameProgress.MoveGuide)
        {
            _guide_ui.SetActive(true);
            _guide_ui_move.SetActive(true);
        }
        else if (DataControl.Instance._game_progress == GameProgress.MeetVillage)
        {
            if (sender.name == "tile_npc_cunzhang_firstrun")
            {
                DataControl.Instance.SaveGameProgress(GameProgress.FirstGoToDungeon);
            }

            MapControl.Instance.RefreshNPCState();
        }
    }    

    // 引导图1关闭
    // -- 移动引导图
    // -- 领队按钮引导图（1.点击后引导2.引导结束）
    private void OnGuideUIClose()
    {
        // One close handler serves three panels. The current progress value chooses which panel is
        // closing and which step comes next.
        if (DataControl.Instance._game_progress == GameProgress.MoveGuide)
        {
            _guide_ui.SetActive(false);
            _guide_ui_move.SetActive(false);  

            DataControl.Instance.SaveGameProgress(GameProgress.FirstGoToDungeon);

            // The progress is saved first because FirstGoToDungeon only acts when progress is
            // already FirstGoToDungeon.
            FirstGoToDungeon();
        }
        else if (DataControl.Instance._game_progress == GameProgress.FirstShowHeroInfoBtn)
        {
            _guide_ui_heroinfo1.SetActive(false);
            _guide_ui_heroinfo2.SetActive(true);

            // 显示领队界面
            TeamInfoControl.Instance.OnTouchTeam();
            // Clicking past the first hero-info panel opens the real team screen and shows the
            // second panel over it.
            DataControl.Instance.SaveGameProgress(GameProgress.FirstShowHeroInfoDetail);
        }
        else if (DataControl.Instance._game_progress == GameProgress.FirstShowHeroInfoDetail)
        {
            _guide_ui_heroinfo2.SetActive(false);
            _guide_ui.SetActive(false);
            TeamInfoControl.Instance.OnTouchTeamClose();

            DataControl.Instance.SaveGameProgress(GameProgress.GuideOver);

            // When no control setting is stored, the control settings screen opens right after the
            // guide and the map move buttons stay hidden.
            if (!DataControl.Instance.HasControlSetting())
            {
                TouchControl.Instance.ShowMapMoveBtns(false);
                OptionControl.Instance.OnTouchControlSetting();
            }

            // 炸栏开始
            MapControl.Instance.ShowZhaLan();
        }
    }

    // 首次进入地牢
    public void FirstGoToDungeon()
    {
        // Has no effect at any other progress, so extra calls after this step do nothing.
        if (DataControl.Instance._game_progress == GameProgress.FirstGoToDungeon)
        {
            _guide_ui.SetActive(true);
            _guide_ui_heroinfo1.SetActive(true);

            DataControl.Instance.SaveGameProgress(GameProgress.FirstShowHeroInfoBtn);
        }
    }

    /// <summary>
    /// 游戏结束，无尽模式
    /// </summary>
    public void ShowGameClear()
    {
        TouchControl.Instance.ShowMapMoveBtns(false);
        _game_clear_dlg.SetActive(true);

        // Scrolls the credits-style content to local y 700 over 6 seconds; ShowGameAllClear does
        // the same with its own dialog.
        iTween.MoveTo(_game_clear_content, iTween.Hash("y", 700, "islocal", true, "time", 6, "easetype", iTween.EaseType.linear));
    }


    public void ShowGameAllClear()
    {
        TouchControl.Instance.ShowMapMoveBtns(false);
        _game_all_clear_dlg.SetActive(true);

        iTween.MoveTo(_game_all_clear_content, iTween.Hash("y", 700, "islocal", true, "time", 6, "easetype", iTween.EaseType.linear));
    }

    public void OnGameClear()
    {
        // Leaves the clear dialog by loading the scene named Start.
        Application.LoadLevel("Start");
    }
}
