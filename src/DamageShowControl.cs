/*
 * Shows one battle status text on an NGUI label, animates it, and destroys it. Setup starts a
 * coroutine that chooses size, rise distances and gradient colours from the message's status type,
 * then scales by additionScale. Some types pop in from zero scale, wait, and then drift and fade
 * through iTween, with the fade reaching the label through OnAlphaUpdate. The Heal, Add_mana and
 * Add_act types instead rise and fade at a steady rate from full size. Either way the object is
 * destroyed three seconds after setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageShowControl : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    /// <summary>
    /// The animation has to wait 0.1 s between tweens, so the work runs as a coroutine on this
    /// component.
    /// </summary>
    public void Setup(BattleStatusMessage message, float additionScale)
    {
        StartCoroutine(SetupAsyc(message, additionScale));
    }

    private IEnumerator SetupAsyc(BattleStatusMessage message, float additionScale)
    {
        // The text is set before styling so the label holds the message from its first frame.
        GetComponent<UILabel>().text = message._message;

        // 上面颜色
        Color topColor = new Color(1, 0.83137256f, 0.83137256f);    
        // 下面颜色    
        Color bottomColor = new Color(1, 0.0f, 0.0f); 

        // Distance for the first rise. Buff and debuff labels use the higher value and no second
        // rise.
        float numberPostion = 80.0f;
        float bufferPostion = 110.0f;

        // When true, the label skips the pop-in and runs a single rise and fade.
        bool _linear = false;


        float scale ;
        float localPositionY1;
        float localPositionY2;

        // Each case must assign scale and both rise distances, because all three are read after
        // the switch.
        switch (message._statusType)
        {
            case BattleStatusMessage.StatusType.Damage:
                scale = 1.0f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;

                topColor = new Color(1, 0.83137256f, 0.83137256f);
                bottomColor = new Color(1, 0.0f, 0.0f); 

                break;
            case BattleStatusMessage.StatusType.Heal:
                scale = 1.0f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.5882353f, 1, 0.5882353f);
                bottomColor = new Color(0.0f, 1, 0.0f);
                _linear = true;
                break;
            case BattleStatusMessage.StatusType.Add_mana:
                scale = 1.0f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.10980392f, 0.4117647f, 0.77254903f);
                bottomColor = new Color(0.10980392f, 0.4117647f, 0.77254903f);
                _linear = true;
                break;
            case BattleStatusMessage.StatusType.Add_act:
                scale = 0.8f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.98039216f, 1, 0.67058825f);
                bottomColor = new Color(1.0f, 0.6f, 0.0f);
                _linear = true;
                break;
            case BattleStatusMessage.StatusType.Sub_act:
                scale = 0.8f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.98039216f, 1, 0.67058825f);
                bottomColor = new Color(1.0f, 0.6f, 0.0f);
                break;
            case BattleStatusMessage.StatusType.Damage_Double:
                scale = 1.5f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(1, 0.23529412f, 0.0f);
                bottomColor = new Color(1, 0.78039217f, 0.5803922f);
                break;
            case BattleStatusMessage.StatusType.Heal_Double:
                scale = 1.5f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.23529412f, 1, 0.0f);
                bottomColor = new Color(0.8627451f, 1, 0.8627451f);
                break;
            case BattleStatusMessage.StatusType.Add_mana_Double:
                scale = 1.5f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.5882353f, 0.5882353f, 1);
                bottomColor = new Color(0.0f, 0.0f, 1);
                break;
            // Buffer and Debuffer rise 110 and then stay put, since the second rise is 0.
            case BattleStatusMessage.StatusType.Buffer:
                scale = 0.7f;
                localPositionY1 = bufferPostion;
                localPositionY2 = 0;
                topColor = new Color(0.10980392f, 0.4117647f, 0.77254903f);
                bottomColor = new Color(0.10980392f, 0.4117647f, 0.77254903f);
                break;
            case BattleStatusMessage.StatusType.Debuffer:
                scale = 0.7f;
                localPositionY1 = bufferPostion;
                localPositionY2 = 0;
                topColor = new Color(0.8627451f, 0.3137255f, 0.23529412f);
                bottomColor = new Color(0.8627451f, 0.3137255f, 0.23529412f);
                break;
            case BattleStatusMessage.StatusType.Abs_damage:
                scale = 0.8f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                topColor = new Color(0.98039216f, 1, 0.67058825f);
                bottomColor = new Color(1.0f, 0.6f, 0.0f);
                break;
            // Status types with no case of their own get damage sizing and rise distances.
            default:
                scale = 1.0f;
                localPositionY1 = numberPostion;
                localPositionY2 = 100;
                break;
        }

        // For example, Damage_Double with additionScale 2 ends at scale 3.
        scale *= additionScale;
        GetComponent<UILabel>().gradientTop = topColor;
        GetComponent<UILabel>().gradientBottom = bottomColor;
        // All labels start 50 units above where they were placed.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 50,
            transform.localPosition.z);
        if (_linear == false)
        {
            // Starting at zero scale lets the first ScaleTo grow the label to full size within 0.2
            // s.
            transform.localScale = new Vector3(0, 0, 1);

            iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + localPositionY1, "islocal", true, 
                "time", 0.2f, "easetype", iTween.EaseType.easeOutQuart));
            iTween.ScaleTo(gameObject, iTween.Hash("x", scale, "y", scale, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuart));

            // The second phase begins while the first tweens are still running.
            yield return new WaitForSeconds(0.1f);

            // The target is read from the position at this moment, so the second rise is measured
            // from partway through the first.
            iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + localPositionY2, "islocal", true, "time", 1.0f, "easetype", iTween.EaseType.easeInQuart));
            // iTween sends each value from 1 down to 0 to OnAlphaUpdate over one second.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1.0f, "easetype", iTween.EaseType.easeInQuart, "onupdate", "OnAlphaUpdate"));

            // The 3 s lifetime is longer than the 1.1 s animation, so the label is gone only after
            // it has faded.
            Destroy(gameObject, 3);
        }
        else
        {
            transform.localScale = new Vector3(scale, scale, 1);
            // For Heal, the label rises 80 + 100 = 180 units over 1.5 s, starting from the 50-unit
            // offset.
            iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + localPositionY1 + localPositionY2, "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeInOutSine));
            // This fade uses NGUI's alpha tween instead of OnAlphaUpdate.
            TweenAlpha.Begin(gameObject, 1.5f, 0);
            Destroy(gameObject, 3);

            yield return null;
        }
    }

    /// <summary>
    /// Receives values from the ValueTo fade in the pop-in path.
    /// </summary>
    private void OnAlphaUpdate(float v)
    {
        GetComponent<UILabel>().alpha = v;
    }
}
