/*
 * Reads one level row: the level number, the XP needed for the next level, SCPerXPRatio, an
 * optional unlock condition and an upsell bag id.
 */
using System.Collections.Generic;
using MisaFen;

public class JaegerLevelData : LoadableData 
{
    public int Level { get; protected set; }
    public int XPToNextLevel { get; protected set; }
    public float SCPerXPRatio { get; protected set; }
    public UnlockCondition Unlock { get; protected set; }
    public string ContextualUpsellBag { get; protected set; }

    public JaegerLevelData() { }

    public override void Populate(Dictionary<string, object> dict)
    {
        // A missing lvl column defaults to int.MaxValue as a string, so Level parses to
        // int.MaxValue; a non-numeric value makes int.Parse throw.
        ID = TFUtils.LoadString( dict, "lvl", int.MaxValue.ToString() );
        XPToNextLevel = TFUtils.LoadInt(dict, "xp", int.MaxValue);
        SCPerXPRatio = TFUtils.LoadFloat(dict, "r", float.MaxValue);
        Level = int.Parse( ID );

        string unlockstr = TFUtils.LoadString( dict, "l", string.Empty );
        if ( !string.IsNullOrEmpty( unlockstr ) )
        {
            Unlock = new UnlockCondition( this, unlockstr );
        }
        ContextualUpsellBag = TFUtils.LoadString( dict, "b", string.Empty );
    }

    /// <summary>
    /// Unlock is only set when column l is non-empty; a row without it has no condition.
    /// </summary>
    public bool IsLevelUnlocked( WrestlerItem _ji )
    {
        return Unlock == null || Unlock.IsUnlocked( _ji, (WeaponItem)null );
    }
}
