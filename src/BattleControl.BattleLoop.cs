using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class BattleControl : MonoBehaviour {
    // AtkCD adds the speed once per action frame and attacks at 1000, "every 2s" at speed 100: one
    // action frame every 0.2 s.
    private const float _action_frame_time = 0.2f;

    // Where the two sides stand in battle. Win and Loss slide them away (y -700 / 700) and fade
    // the panel out, so each battle brings them back; kept at the first battle.
    private bool _layout_saved;
    private Vector3 _hero_parent_pos;
    private Vector3 _enemy_parent_pos;

    // the battle's main loop, started by StartBattle
    IEnumerator StartBattleAsyc() {
        _escape = false;

        if (!_layout_saved) {
            _layout_saved = true;
            _hero_parent_pos = _hero_parent.localPosition;
            _enemy_parent_pos = _enemy_parent.localPosition;
        }
        _hero_parent.localPosition = new Vector3(_hero_parent_pos.x, -700, _hero_parent_pos.z);
        _enemy_parent.localPosition = new Vector3(_enemy_parent_pos.x, 700, _enemy_parent_pos.z);
        iTween.MoveTo(_hero_parent.gameObject, iTween.Hash("y", _hero_parent_pos.y, "islocal", true,
                                                          "time", 0.8f,
                                                          "easetype", iTween.EaseType.linear));
        iTween.MoveTo(_enemy_parent.gameObject, iTween.Hash("y", _enemy_parent_pos.y, "islocal", true,
                                                           "time", 0.8f,
                                                           "easetype", iTween.EaseType.linear));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.8f,
            "onupdate", "OnBattleAlphaUpdate"));
        // The wait also lets the new enemies run Start, which fills their hp and mp.
        yield return new WaitForSeconds(1.0f);

        // start skills, cast once by each living character; the lists are copied since a skill
        // may revive or replace someone
        foreach (CharBase hero in new List<CharBase>(_battle_heros)) {
            if (hero.IsDead()) {
                continue;
            }
            SkillBase startSkill = hero.CheckStartSkill();
            if (startSkill != null) {
                yield return StartCoroutine(hero.Action(_battle_heros, _enemys, startSkill, false));
            }
        }
        foreach (CharBase enemy in new List<CharBase>(_enemys)) {
            if (enemy.IsDead()) {
                continue;
            }
            SkillBase startSkill = enemy.CheckStartSkill();
            if (startSkill != null) {
                yield return StartCoroutine(enemy.Action(_enemys, _battle_heros, startSkill, false));
            }
        }

        // pet, map buff and charm effects, then the charms the map enemy was hit with
        yield return StartCoroutine(SkillHelper.GetInstance().CastPetSkill(_battle_heros, _enemys));
        yield return StartCoroutine(SkillHelper.GetInstance().CastMapSkill(_battle_heros, _enemys));
        yield return StartCoroutine(SkillHelper.GetInstance().CastHufuSkill(_battle_heros, _enemys));
        yield return StartCoroutine(SkillHelper.GetInstance().CastHufuDebuffer(_cur_enemy, _enemys));

        if (CheckWinLoss()) {
            yield break;
        }

        while (true) {
            // An escape ends the battle through Loss with the heroes alive, which only ends the
            // battle event.
            if (_escape) {
                StartCoroutine(Loss());
                yield break;
            }

            _actionFrame++;

            // Every living character that is not held (stun, sleep, stone, frozen) fills its
            // attack bar by its speed; when several fill in the same frame the fullest bar acts
            // first.
            List<CharBase> chars = new List<CharBase>();
            chars.AddRange(_battle_heros);
            chars.AddRange(_enemys);
            chars.Sort((c1, c2) => c2.GetNextAtkCD().CompareTo(c1.GetNextAtkCD()));

            List<CharBase> ready = new List<CharBase>();
            foreach (CharBase chara in chars) {
                if (!chara.IsDead() && chara.CanAddAct() && chara.AtkCD()) {
                    ready.Add(chara);
                }
            }

            foreach (CharBase chara in ready) {
                // An earlier action in this frame may have killed it or taken it off the field.
                if (chara.IsDead()) {
                    continue;
                }
                if (_battle_heros.Contains(chara)) {
                    yield return StartCoroutine(WaitChooseAction(chara, _battle_heros, _enemys));
                }
                else if (_enemys.Contains(chara)) {
                    yield return StartCoroutine(chara.Action(_enemys, _battle_heros, null, true));
                }
                else {
                    continue;
                }

                if (_escape) {
                    StartCoroutine(Loss());
                    yield break;
                }

                yield return StartCoroutine(CastAllManualSkill());

                if (CheckWinLoss()) {
                    yield break;
                }
            }

            // Buffers tick and run out by action frames, also in frames where nobody acts.
            if (CheckWinLoss()) {
                yield break;
            }

            yield return new WaitForSeconds(_action_frame_time);
        }
    }
}
