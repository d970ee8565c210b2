// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI), font asset and link
// lookup. They keep the text and its settings for the game and the host to read back; the text
// info lists the <link="id"> tags found in the text.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260,
		Left = 513, Center = 514, Right = 516,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
	}

	public class TMP_FontAsset : ScriptableObject
	{
		public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();
	}

	public struct TMP_LinkInfo
	{
		internal string id;
		internal int firstCharacter;
		internal int length;

		public string GetLinkID()
		{
			return id;
		}
	}

	public class TMP_TextInfo
	{
		public TMP_LinkInfo[] linkInfo;
		internal int characterCount;
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex Link = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>");
		static readonly Regex Tag = new Regex("<[^>]*>");

		[SerializeField] string m_text = "";
		public TMP_FontAsset font;
		public float fontSize = 36f;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		// What the text shows, its tags left out: how many characters, and the links among them.
		public TMP_TextInfo textInfo
		{
			get
			{
				List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
				foreach (Match m in Link.Matches(m_text))
				{
					int first = Tag.Replace(m_text.Substring(0, m.Index), "").Length;
					links.Add(new TMP_LinkInfo { id = m.Groups[1].Value, firstCharacter = first, length = Tag.Replace(m.Groups[2].Value, "").Length });
				}
				return new TMP_TextInfo { linkInfo = links.ToArray(), characterCount = Tag.Replace(m_text, "").Length };
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public static class TMP_TextUtilities
	{
		// The index of the link under a screen point, or -1: the characters share the text's
		// rectangle evenly from left to right, and the link holding the one under the point is found.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			TMP_TextInfo info = text.textInfo;
			if (text.rectTransform == null || info.characterCount == 0)
			{
				return -1;
			}
			Vector3[] corners = new Vector3[4];
			text.rectTransform.GetWorldCorners(corners);
			if (position.x < corners[0].x || position.x > corners[2].x || position.y < corners[0].y || position.y > corners[2].y)
			{
				return -1;
			}
			float width = corners[2].x - corners[0].x;
			int index = width <= 0f ? 0 : Mathf.Min(info.characterCount - 1, (int)((position.x - corners[0].x) / width * info.characterCount));
			for (int i = 0; i < info.linkInfo.Length; i++)
			{
				if (index >= info.linkInfo[i].firstCharacter && index < info.linkInfo[i].firstCharacter + info.linkInfo[i].length)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
