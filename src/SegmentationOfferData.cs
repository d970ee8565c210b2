using System;

/// <summary>
/// An offer that the segmentation service gives this player.
/// </summary>
public class SegmentationOfferData
{
	public string offerId;

	public SegmentationOfferData(string offerId)
	{
		this.offerId = offerId;
	}
}
