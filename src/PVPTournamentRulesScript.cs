/*
 * Sets up the tournament rules popup. It starts on-demand loads of three league belt textures into
 * the popup's images, then runs the base setup and sets the title from a localization key.
 */
using MisaFen;
using UnityEngine;
using UnityEngine.UI;

public class PVPTournamentRulesScript : PopupContentScreen
{
    public Image beltImage1;
    public Image beltImage2;
    public Image beltImage3;

    public override void Setup()
    {
        // Each belt image gets the path mapped to its league key by the misc on-demand-load data,
        // and the texture is loaded straight into that Image.
        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(DataManagerCore<ODLMiscDataManager, ODLMiscData>.Instance.GetODLPath("PVPLeague_03"), beltImage1);
        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(DataManagerCore<ODLMiscDataManager, ODLMiscData>.Instance.GetODLPath("PVPLeague_06"), beltImage2);
        LORNETIASingleton<LORNETIAResourceManager>.Instance.LoadOnDemandLooseTextureToImage(DataManagerCore<ODLMiscDataManager, ODLMiscData>.Instance.GetODLPath("PVPLeague_07"), beltImage3);

        base.Setup();
        SetTitle("!!PVP_TOURNAMENT_RULES");
    }
}
