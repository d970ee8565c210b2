/// <summary>
/// Offer kinds; None is -1, so default(OfferTypeEnum) is Standard.
/// </summary>
public enum OfferTypeEnum
{
    None = -1,
    Standard,
    CashContract,
    HardCurrency,
}
