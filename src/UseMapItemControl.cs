/*
 * Spends a recover bottle to refill the HP and MP of every unlocked hero.
 */
using UnityEngine;

public class UseMapItemControl : MonoBehaviour {

	public UseMapItemControl() {
	}

	void Start () {
	
	}

	void Update () {
	
	}

	public void OnTouchFullHpMp() {
		// is_max stays true when no unlocked hero is short of HP or MP, including when no hero is
		// unlocked; then only a tip shows and no bottle is spent.
		bool is_max = true;
		foreach(CharBase chara in DataControl.Instance._heros) {
			if(chara._state._unlocked && (chara._state._hp < chara._charAttribute.Hp_max() || chara._state._mp < chara._charAttribute.Mp_max())) {
				is_max = false;
				break;
			}
		}
		//	是否全部英雄都满状态
		if(is_max) {
			Utils.Instance.ShowTip(Localization.Get("tip_max_status"), 0f);
		}else if(DataControl.Instance.UseRecoverBottle(-1)) {
			//恢复所有英雄体力
			foreach(CharBase chara in DataControl.Instance._heros) {
				if(chara._state._unlocked) {
					chara.SetHp(chara._charAttribute.Hp_max());
				}
			}
			foreach(CharBase chara in DataControl.Instance._heros) {
				if(chara._state._unlocked) {
					chara.SetMp(chara._charAttribute.Mp_max());
				}
			}
			MapControl.Instance.ShowPlayerBuff(Color.yellow);
			SoundManager.Instance.PlaySound("sound_eff_impact_heal");
		}
	}
}
