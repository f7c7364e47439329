/*
 * Fills one hero row of the reward screen: it shows the hero's picture, applies bonus experience,
 * adds it to the hero and animates the experience bar. Setup must run after the hero's state is
 * ready, since it reads the level and experience both before and after AddExp.
 */
using UnityEngine;

// 奖励战士
public class HeroAwardItem : MonoBehaviour
{
    public int _position;

    public UITexture _draw;

    // 经验
    public UISprite _exp_bar;
    public UILabel _exp_lb;
    public UILabel _lvup_lb;
    public UILabel _lv_lb;

    //---------------------------------------------
    // 初始化
    private void Start()
    {
    }

    // 每一帧
    private void Update()
    {
    }

    public void Setup(HeroBase hero, int exp)
    {
        _draw.mainTexture = hero._img;

        // Bonus experience is a percentage from the hero's attributes, truncated to int: base 50
        // with Exp() = 20 gives 50 + 10 = 60.
        exp = exp + (int)(exp * hero._charAttribute.Exp() / 100f);
        _exp_lb.text = "exp +" + exp;

        // 先记录下动画前一个值
        int last_percent = 100 * hero._state._exp / hero._state.LevelUpExp();

        // 加经验
        bool isLvUp = hero.AddExp(exp);
        // 升级
        if (isLvUp)
        {
            _lvup_lb.gameObject.SetActive(true);
        }
        else
        {
            _lvup_lb.gameObject.SetActive(false);
        }

        // 再获得当前值
        int final_percent = 100 * hero._state._exp / hero._state.LevelUpExp();

        _lv_lb.text = "lv" + hero._state._level;

        // Both percents use integer division. The first uses the old level's LevelUpExp and the
        // second the new one. On a level-up the bar fills to 100, then the second tween, delayed
        // 0.25 s, grows it again from 0.
        if (isLvUp)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", last_percent, "to", 100, "time", 0.25f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnWidthUpdate"));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", final_percent, "time", 0.25f, "delay", 0.25f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnWidthUpdate"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", last_percent, "to", final_percent, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnWidthUpdate"));
        }
    }

    /// <summary>
    /// The tweened percent is written to the sprite width directly, so a full bar is 100 units
    /// wide.
    /// </summary>
    private void OnWidthUpdate(int value)
    {
        _exp_bar.width = value;
    }
}
