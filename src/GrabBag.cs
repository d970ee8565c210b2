/*
 * Holds one grab bag's ID, definition data, remaining stock and token flag. The constructor or
 * either Populate overload fills this state. AddOrRemoveStock and SetStock then change stock,
 * never letting it go below zero. TimeLeft and HasAvailableStock read the result.
 */
using MisaFen;
using UnityEngine;

public class GrabBag
{
    public GrabBag(GrabBagData data = null, bool useToken = false)
    {
        // With no data, every property keeps its default and Data stays null, so call Populate
        // before reading TimeLeft or HasAvailableStock.
        if (data == null)
        {
            return;
        }
        ID = data.ID;
        Data = data;
        StockRemaining = data.StockLimit;
        this.useToken = useToken;
    }

    public string ID { get; private set; }
    public GrabBagData Data { get; private set; }
    public int StockRemaining { get; private set; }
    public bool useToken { get; private set; } = false;
    public int TimeLeft
    {
        get
        {
            // A missing end time counts as 0, so TimeLeft is 0. The comparison below keeps the
            // unsigned subtraction from wrapping: end 1000 and now 940 gives 60, while now 1200
            // gives 0.
            uint endTime = Data.EndTime.HasValue ? Data.EndTime.Value.UnixTimestamp() : 0u;
            uint now = TFUtils.ServerTimeUtc.UnixTimestamp();
            return (int)(endTime <= now ? 0u : endTime - now);
        }
    }

    public void Populate(string _id, GrabBagData _data, int _count)
    {
        ID = _id;
        Data = _data;
        StockRemaining = _count;
        useToken = false;
    }

    public void Populate(GrabBagPurchasableData purchaseData)
    {
        if (purchaseData != null)
        {
            ID = purchaseData.bagID;
            if (GrabBagDataManager.Instance != null)
            {
                Data = GrabBagDataManager.Instance.GetData(purchaseData.bagID, true);
                if (Data != null)
                {
                    if (purchaseData.StartDate != null && purchaseData.StartDate.HasValue)
                    {
                        Data.StartTime = purchaseData.StartDate.Value;
                    }
                    if (purchaseData.EndDate != null && purchaseData.EndDate.HasValue)
                    {
                        Data.EndTime = purchaseData.EndDate.Value;
                    }
                    if (purchaseData.stockLimit.HasValue)
                    {
                        Data.StockLimit = purchaseData.stockLimit.Value;
                    }
                }
            }
            // Stock and token flag are set even when the manager or bag lookup gave nothing.
            StockRemaining = purchaseData.remainingStock;
            useToken = purchaseData.isToken;
        }
    }

    public void AddOrRemoveStock(int delta)
    {
        SetStock(StockRemaining + delta);
    }

    public void SetStock(int stock)
    {
        StockRemaining = stock;
        // With 2 remaining, AddOrRemoveStock(-5) stores 0.
        if (StockRemaining < 0)
        {
            StockRemaining = 0;
        }
    }

    public bool HasAvailableStock()
    {
        // Unlimited bags stay available at zero remaining.
        return StockRemaining > 0 || Data.HasUnlimitedStock();
    }
}
