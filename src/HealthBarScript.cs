/*
 * Drives a health bar prefab. CreateHealthBar instantiates it under a parent, sets its side and
 * icon visibility and then calls Init, which picks the ally or opponent icon, background and fill
 * colour. SetHealth scales the fill bar horizontally by the health fraction and writes the label,
 * and Update keeps the icon slot as wide as the bar is tall.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;
using MisaFen;

public class HealthBarScript : MonoBehaviour
{
    public static string prefabName = "all_healthBar";

    [SerializeField]
    private GameObject HealthIconRoot;
    [SerializeField]
    private Image HealthIconImage;

    [SerializeField]
    private Image HealthBackgroundImage;
    [SerializeField]
    public Image FillBar;
    [SerializeField]
    private TMPro.LORNETIATextMeshProUGUI Val_FillText;

    [SerializeField]
    private Sprite AllyHealthIconSprite;
    [SerializeField]
    private Sprite OppHealthIconSprite;

    [SerializeField]
    private Sprite AllyHealthBackgroundSprite;
    [SerializeField]
    private Sprite OppHealthBackgroundSprite;

    [SerializeField]
    private Color AllyHealthColor;
    [SerializeField]
    private Color OppHealthColor;

    [SerializeField]
    private bool isAlly;

    [SerializeField]
    private bool isShowHealthIcon;

    private void Update()
    {
        if (isShowHealthIcon)
        {
			// Matching the width to the height on every frame keeps the icon slot square as the
			// bar resizes.
			float height = base.GetComponent<RectTransform>().GetHeight();
			LayoutElement component = this.HealthIconRoot.GetComponent<LayoutElement>();
			component.minWidth = height;
			component.preferredWidth = height;
		}
    }


    public static HealthBarScript CreateHealthBar(Transform parent, bool isAlly = true, bool isShowIcon = true)
    {
        HealthBarScript component;
		component = UnityExtensions.InstantiateAsChild(parent, UIPrefabs.GetPrefab(prefabName)).GetComponent<HealthBarScript>();
		// These are set before Init because Init reads both of them.
		component.isAlly = isAlly;
		component.isShowHealthIcon = isShowIcon;
		component.Init();
		return component;
    }

    public void Init()
    {
        if(isShowHealthIcon)
        {
            HealthIconRoot.gameObject.SetActive(true);
			HealthIconImage.sprite = ((!isAlly) ? OppHealthIconSprite : AllyHealthIconSprite);
		}
        else
        {
            HealthIconRoot.gameObject.SetActive(false);
        }

		HealthBackgroundImage.sprite = ((!isAlly) ? OppHealthBackgroundSprite : AllyHealthBackgroundSprite);
		FillBar.color = ((!isAlly) ? OppHealthColor : AllyHealthColor);
    }

    public void SetHealth(float currHP, float fullHP, string overrideText = "")
    {
        // The fraction is clamped to the range 0 to 1. For example, 30 of 120 gives an x scale of
        // 0.25, health above the maximum fills the bar, and negative health shows it empty.
        FillBar.transform.localScale = new Vector3(Mathf.Clamp01((float)currHP / fullHP), 1f, 1f);
        // A non-empty override replaces the numeric label.
        if (!string.IsNullOrEmpty(overrideText))
        {
            Val_FillText.text = overrideText;
        }
		else
        {
            // For example, 30 and 120 give "30 / 120".
            Val_FillText.text = Mathf.RoundToInt(currHP).ToString() + " / " + Mathf.RoundToInt(fullHP).ToString();
        }
    }

}
