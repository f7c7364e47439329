/*
 * Fills one pet card with the pet's name, icon, level, stars and skills. At most one card among
 * its siblings stays selected, tracked only by whether _selected_sign is active. When a target pet
 * is given, skills that the target also has are tinted green.
 */
using UnityEngine;

public class SelectSpiritControl : MonoBehaviour {

    public UITexture _draw;
    public UILabel _name;
    public UILabel _lv;
    public GameObject[] _star_shows;
    public UITexture[] _skill_icons;
    public UILabel[] _skill_names;
    public GameObject _selected_sign;
    public Pet _pet;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        
    }

    public void Setup( Pet pet, Pet target_pet)
    {
        _pet = pet;
        _name.text = pet._descname;
        // Pet icons and skill icons both load from Resources under "Pet/".
        _draw.mainTexture = Resources.Load<Texture2D>("Pet/" + pet._iconName);
        _lv.text = Localization.Get("ui_level") + pet.Level;
        // Stars are centred on x 0: one star at 0, two at -9 and 9, three at -18, 0 and 18. Other
        // Star values leave the star objects as they were.
        if (pet.Star == 1)
        {
            _star_shows[0].transform.localPosition = Vector3.zero;
            _star_shows[0].SetActive(true);
            _star_shows[1].SetActive(false);
            _star_shows[2].SetActive(false);
        }
        else if (pet.Star == 2)
        {
            _star_shows[0].transform.localPosition = new Vector3(-9f, 0f, 0f);
            _star_shows[0].SetActive(true);
            _star_shows[1].transform.localPosition = new Vector3(9f, 0f, 0f);
            _star_shows[1].SetActive(true);
            _star_shows[2].SetActive(false);
        }
        else if (pet.Star == 3)
        {
            _star_shows[0].transform.localPosition = new Vector3(-18f, 0f, 0f);
            _star_shows[0].SetActive(true);
            _star_shows[1].transform.localPosition = new Vector3(0f, 0f, 0f);
            _star_shows[1].SetActive(true);
            _star_shows[2].transform.localPosition = new Vector3(18f, 0f, 0f);
            _star_shows[2].SetActive(true);
        }

        int skill_index = 0;
        // skill_index counts every skill, so with more skills than _skill_icons entries only the
        // first slots are filled; _skill_names is indexed the same way and must be at least as
        // long. Slots past the pet's skill count are not touched here.
        foreach (var skill in pet.GetSkills())
        {
            if (skill_index < _skill_icons.Length)
            {
                _skill_icons[skill_index].mainTexture = Resources.Load<Texture2D>("Pet/" + skill.Value.IconName);
                _skill_names[skill_index].text = skill.Value.SkillName;
                // Matching is by skill key, so a null target leaves every name white.
                if (target_pet != null && target_pet.GetSkills().ContainsKey(skill.Key))
                {
                    _skill_names[skill_index].color = Color.green;
                }
                else
                {
                    _skill_names[skill_index].color = Color.white;
                }
            }
            skill_index++;
        }
    }

    public bool GetSelected()
    {
        return _selected_sign.activeSelf;
    }

    public void SetUnSelected()
    {
        _selected_sign.SetActive(false);
    }

    public void SetSelected()
    {
        _selected_sign.SetActive(true);
        // GetComponentsInChildren includes this card, hence the self check before clearing the
        // others.
        SelectSpiritControl[] cards = transform.parent.GetComponentsInChildren<SelectSpiritControl>();
        foreach (var card in cards)
        {
            if (card != this)
            {
                card.SetUnSelected();
            }
        }
    }
}
