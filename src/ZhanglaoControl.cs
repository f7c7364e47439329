/*
 * Runs a menu dialog with two actions: resetting all maps for a gold cost based on the highest
 * hero level, or opening a list of dead heroes to recover. Show hides the map move buttons, and it
 * dims and disables the recover button when no hero is dead. OnClickClose restores the move
 * buttons and hides all three dialogs. RefreshRecoverDlg rebuilds the list, or closes everything
 * once no dead hero remains.
 */
using UnityEngine;

public class ZhanglaoControl : MonoBehaviour {

    public static ZhanglaoControl Instance;

    public GameObject _zhangLaoDlg;
    public GameObject _resetDlg;
    public GameObject _recoverDlg;
    public UILabel _resetGoldLabel;    

    public UIGrid _hero_list_parent;
    public GameObject _hero_prefab;

    public UITexture _recover_btn_bg;
    public UILabel _recover_btn_lb;

    public ZhanglaoControl()
    {
        Instance = this;
    }

    public void OnClickRecoverHero()
    {
        if (HasDeadHero() == true)
        {
            _zhangLaoDlg.SetActive(false);
            _recoverDlg.SetActive(true);
            SetupRecoverList();
        }
    }

	public void OnClickResetMap()
	{
		_zhangLaoDlg.SetActive(false);
		_resetDlg.SetActive(true);

        _resetGoldLabel.text = "是否花费" + Economicystem.GetResetMapGold(DataControl.Instance.GetHeroMaxLevel()) + "金币重置所有地图";
	}

    public void Show()
    {
        TouchControl.Instance.ShowMapMoveBtns(false);

        _zhangLaoDlg.SetActive(true);
        if (HasDeadHero() == false)
        {
            _recover_btn_bg.color = new Color(1, 1, 1, 0.5f);
            BoxCollider box = _recover_btn_bg.GetComponent<BoxCollider>();
            box.enabled = false;
            _recover_btn_lb.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            _recover_btn_bg.color = new Color(1, 1, 1, 1);
            BoxCollider box = _recover_btn_bg.GetComponent<BoxCollider>();
            box.enabled = true;
            _recover_btn_lb.color = new Color(1, 1, 1, 1);
        }
    }

    public void OnClickClose()
    {
        TouchControl.Instance.ShowMapMoveBtns(true);

        _zhangLaoDlg.SetActive(false);
        _resetDlg.SetActive(false);
        _recoverDlg.SetActive(false);
    }

	public void OnClickConfirmReset()
	{
       // AddGold with a negative amount also acts as the gate: maps are cleared and the dialogs
       // closed only when it returns true.
       if( DataControl.Instance.AddGold( -Economicystem.GetResetMapGold(DataControl.Instance.GetHeroMaxLevel()) ))
       {
		    DataControl.Instance.ClearMapState(false);		
		    OnClickClose();
       }
	}

    private void SetupRecoverList()
    {
        // Old entries are destroyed first so that rebuilding does not list a hero twice.
        Utils.ClearChildren(_hero_list_parent.transform);
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            if (hero.IsDead())
            {
                GameObject go = Utils.Instance.QuickInstantiate(_hero_prefab, _hero_list_parent.transform);
                go.GetComponent<RecoverHeroSingle>().Setup(hero);
            }
        }
        Utils.RefreshUIGrid(_hero_list_parent);
    }

    /// <summary>
    /// True as soon as any hero in DataControl's _heros is dead; an empty list gives false.
    /// </summary>
    private bool HasDeadHero()
    {
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            if (hero.IsDead())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Call after a hero is recovered: closes all dialogs when no dead hero is left, otherwise
    /// rebuilds the list.
    /// </summary>
    public void RefreshRecoverDlg()
    {
        if (HasDeadHero() == false)
        {
            OnClickClose();
        }
        else
        {
            SetupRecoverList();
        }
    }
}
