using UnityEngine;

/// <summary>
/// Holds the tweens for one result star; PostMatchVictoryController plays them from its victory
/// sequence.
/// </summary>
public class PostMatchVictoryStarScript : MonoBehaviour
{
    [SerializeField] public UITweenController ShowWinStarTween;
    [SerializeField] public UITweenController ShowLoseStarTween;
    [SerializeField] public UITweenController ShowRewardFlashTween;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
