/* Class Overview:
 *		Health gained (hp above 0) or lost (bleeding, or burning when it hits the whole team) each
 *	turn for a number of turns.
 */
public class HealthEffectInfo : StatusEffectInfo
{
	public int hp;
	public bool isAreaOfEffect;
	public bool turnPassed;

	public HealthEffectInfo(int hp, int turnCount, bool isAreaOfEffect)
		: base(hp >= 0 ? StatusEffectData.EffectType.Heal : (isAreaOfEffect ? StatusEffectData.EffectType.Burning : StatusEffectData.EffectType.Bleed), turnCount, hp >= 0)
	{
		this.hp = hp;
		this.isAreaOfEffect = isAreaOfEffect;
	}
}
