using System;
using System.Globalization;

namespace MisaFen
{
	/// <summary>
	/// Numbers written for buttons and labels.
	/// </summary>
	public static class UnityUtils
	{
		/// <summary>
		/// "price/available", the price in red when available does not cover it.
		/// </summary>
		public static string FormatPriceFraction(int price, int available)
		{
			string priceText = LORNETIALocalization.GetFormattedNumber(price);
			if (available < price)
			{
				priceText = "<color=red>" + priceText + "</color>";
			}
			return priceText + "/" + LORNETIALocalization.GetFormattedNumber(available);
		}

		/// <summary>
		/// 950 gives "950", 12345 "12.3K", 4500000 "4.5M", 2000000000 "2B".
		/// </summary>
		public static string FormatTruncateLargeNum(long number)
		{
			string[] suffixes = { "", "K", "M", "B" };
			double value = number;
			int i = 0;
			while (Math.Abs(value) >= 1000 && i < suffixes.Length - 1)
			{
				value /= 1000;
				i++;
			}
			// One decimal, cut rather than rounded up, and dropped when it is zero.
			value = Math.Truncate(value * 10) / 10;
			return value.ToString("0.#", CultureInfo.InvariantCulture) + suffixes[i];
		}
	}
}
