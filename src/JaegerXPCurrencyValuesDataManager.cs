/*
 * Maps currency ids to XP values. Each row gives how much XP one unit of a currency is worth, and
 * the manager multiplies that value by a requested amount.
 */
using System.Collections.Generic;
using MisaFen;

public class JaegerXPCurrencyValues : LoadableData
{
    public string CurrencyID { get; private set; }
    public int XPValue { get; private set; }
    public CurrencyData Currency { get; private set; }

    public override void Populate( Dictionary<string, object> dict )
    {
        ID = TFUtils.LoadString( dict, "ID", string.Empty );
        CurrencyID = TFUtils.LoadString( dict, "cid", string.Empty );
        XPValue = TFUtils.LoadInt( dict, "xp", 0 );
        // An empty cid leaves Currency null without a lookup.
        Currency = string.IsNullOrEmpty( CurrencyID ) ? null : this.GetData< CurrencyDataManager, CurrencyData >( CurrencyID, false );
    }
}

public class JaegerXPCurrencyValuesDataManager : DataManager<JaegerXPCurrencyValuesDataManager, JaegerXPCurrencyValues>
{
    public JaegerXPCurrencyValuesDataManager()
    {
    }

    protected override string BuildFilePath()
    {
        return System.IO.Path.Combine( "Blueprints", "db_JaegerXPCurrencyValues.json" );
    }

    public int CalcXPValue( CurrencyData currency, int amount = 1 )
    {
        // currency must be non-null, since its ID is read directly.
        return this.CalcXPValue( currency.ID, amount );
    }

    public int CalcXPValue( string currencyId, int amount = 1 )
    {
        JaegerXPCurrencyValues c = this.Find( ( JaegerXPCurrencyValues m ) => { return m.CurrencyID == currencyId; } );
        // A matching row's XPValue is multiplied by amount, e.g. 50 × 3 = 150; a currency id with
        // no matching row gives 0.
        return c == null ? 0 : c.XPValue * amount;
    }
}
