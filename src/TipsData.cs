/*
 * Holds one tip row read from a blueprint dictionary: its number, title and description keys,
 * image name, optional portrait path and category. Populate fills every field, passing empty
 * strings or zero as fallbacks and "Common" for the category.
 */
using System.Collections.Generic;

using MisaFen;

// TYPES
public class TipsData : LoadableData
{
	private int _TipNum;
	private string _Title;
	private string _TipImage;
	private string _Description;
	private string _SuperstarTexturePath;
	private TipsType _TipsType;

	public int TipNum
	{
		get
		{
			return _TipNum;
		}
	}

	public string Title
	{
		get
		{
			return _Title;
		}
	}

	public string TipImage
	{
		get
		{
			return _TipImage;
		}
	}

	public string Description
	{
		get
		{
			return _Description;
		}
	}

	public string SuperstarTexturePath
	{
		get
		{
			return _SuperstarTexturePath;
		}
	}

	public TipsType TipsType
	{
		get
		{
			return _TipsType;
		}
	}


	public override void Populate(Dictionary<string, object> dict)
	{
		ID = TFUtils.LoadString(dict, "TipID", "");
		_TipNum = TFUtils.LoadInt(dict, "TipNum", 0);
		_Title = TFUtils.LoadString(dict, "Title", "");
		_TipImage = TFUtils.LoadString(dict, "TipImage", "");
		_Description = TFUtils.LoadString(dict, "Description", "");
		_SuperstarTexturePath = TFUtils.LoadString(dict, "SuperstarTexturePath", "");

		string tipTypeText = TFUtils.LoadString(dict, "TipsType", "Common");
		// Enum.Parse is case-sensitive here and throws ArgumentException if the text names no
		// TipsType member.
		_TipsType = (TipsType)System.Enum.Parse(typeof(TipsType), tipTypeText);
	}
}
