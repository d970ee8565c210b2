using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MisaFen;

/// <summary>
/// This is the small character tile that is shown in the Battle Log Tile
/// </summary>
public class PVPBattleLogTileCharacterTileScript : MonoBehaviour {

    public Image CharacaterPortrait;
    public Image CharacaterBackground;
    public LORNETIATextMeshProUGUI Val_Power;

    public void Populate(WrestlerItem characterItem)
    {
        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(characterItem.PortraitTextureODL, CharacaterPortrait, null, null, false, true, null, 0.25f, true);
        CharacaterBackground.color = Singleton<SharedSpritesHolder>.Instance.GetGemColor(characterItem.GetMainGemType());
        Val_Power.text = "<sprite=\"PowerIcon_Inline\" index=0>" + characterItem.Talent.ToString();
    }
}
