/*
 * Holds inspector-assigned references to a preview panel's scene objects, images and text labels
 * so other code can fill them in. DisplayStars shows or hides the first stars and can swap their
 * sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SSPreviewPanel
{
	public GameObject spawn_point;
	public Transform spawn_point_small;
	public GameObject panel_camera;
	public GameObject texture_object;
	public Image character_texture;
	public GameObject actor_group;
	public LORNETIATextMeshProUGUI sales_text_1;
	public LORNETIATextMeshProUGUI sales_text_2;
	public LORNETIATextMeshProUGUI sales_text_3;
	public LORNETIATextMeshProUGUI ss_name;
	public LORNETIATextMeshProUGUI ss_nickname;
	public LORNETIATextMeshProUGUI ss_talent;
	public GameObject[] ss_stars;
	public Image[] ss_class_colored_sprites;
	public GameObject salesRoot;

	public void DisplayStars(bool flag, int count = -1, Sprite star_image = null)
	{
		// A negative count, including the default -1, means every star. For example, count 3 with
		// five stars affects only the first three.
		int num = ((count >= 0) ? count : ss_stars.Length);
		// This clamps oversized counts, so 7 on five stars does not index past the array.
		if (num > ss_stars.Length)
		{
			num = ss_stars.Length;
		}
		// Stars past num are left in whatever state they already had.
		for (int i = 0; i < num; i++)
		{
			ss_stars[i].SetActive(flag);
			if (flag && star_image != null)
			{
				Image component = ss_stars[i].GetComponent<Image>();
				if (component != null)
				{
					component.sprite = star_image;
				}
			}
		}
	}
}
