/*
 * Fills a pre-match info bar with a character's name and level, class title and icon, rarity
 * stars, level and gear level. Passing null hides the whole bar, and a loadout click is forwarded
 * to actionOnClickLoadout when one is assigned.
 */
using DeviceSpecifics;
using MisaFen;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PreMatchCharacterInfoBar : MonoBehaviour
{

    [SerializeField]
    private GameObject info_Root;

    [SerializeField]
    public TMPro.LORNETIATextMeshProUGUI val_CharacterName;
    [SerializeField]
    public TMPro.LORNETIATextMeshProUGUI val_ClassName;
    [SerializeField]
    public Image img_ClassIcon;

    [SerializeField]
    public GameObject[] characterRarityStars;
    [SerializeField]
    public TMPro.LORNETIATextMeshProUGUI val_GearLevel;
    [SerializeField]
    public TMPro.LORNETIATextMeshProUGUI val_CharLevel;

    public System.Action actionOnClickLoadout;

    public bool isPlayer = true;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Populate(WrestlerItem characterItem)
    {
        if (characterItem == null)
        {
            // With no character, only the root is hidden; the texts from the previous character
            // are left in place.
            info_Root.SetActive(false);
            return;
        }

        info_Root.SetActive(true);

        // The upper-cased name is followed by rich-text tags that grey, raise and shrink the level
        // part to 66%. The level number is appended straight after the localised label with no
        // space, unlike val_CharLevel below.
        val_CharacterName.text = characterItem.Form.Name.ToUpper() + " " + string.Concat("<color=#cbcbcb><voffset=.25em><size=66%>", LORNETIALocalization.Get("!!LV"), characterItem.Level);
        val_ClassName.text = LORNETIALocalization.Get(characterItem.Form.Title).ToUpper();
        img_ClassIcon.sprite = Singleton<SharedSpritesHolder>.Instance.GetClassIcon(characterItem.Form.GetCharacterClass());
        WrestlerTileScript.SetRarityStars(characterItem, characterRarityStars);
        val_CharLevel.text = LORNETIALocalization.Get("!!LV") + " " + characterItem.Level.ToString();
        val_GearLevel.text = characterItem.GearLevel.ToString();
    }

    public void OnClickLoadout()
    {
        if (actionOnClickLoadout != null)
        {
            actionOnClickLoadout();
        }
    }

}
