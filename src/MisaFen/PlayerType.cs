/*
 * Marks one of two sides: User (value 0) and Opponent (value 1) are lazily created shared
 * instances, and the implicit int conversions and ! operator map numbers and sides onto each
 * other.
 */
using UnityEngine;

namespace MisaFen
{
	[System.Serializable]
	public class PlayerType
	{
				#region property related
				int iValue;

				private static PlayerType user;
				private static PlayerType opponent;

				/// <summary>
				/// Instances built here are separate objects from User and Opponent.
				/// </summary>
				public PlayerType(int value)
				{
						iValue = value;
				}
				#region display property
				public static PlayerType User
				{
						get
						{
								if (user == null)
								{
										user = new PlayerType(0);
								}

								return user;
						}
				}

				public static PlayerType Opponent
				{
						get
						{
								if (opponent == null)
								{
										opponent = new PlayerType(1);
								}
								return opponent;
						}

				}
				#endregion
				#region logic property
				public int IntValue
				{
						get
						{
								return iValue;
						}
				}

				public static implicit operator int(PlayerType pt)
				{
						return pt.IntValue;
				}

				/// <summary>
				/// Any nonzero int, such as 2 or -1, becomes Opponent.
				/// </summary>
				public static implicit operator PlayerType(int ivalue)
				{
						if (ivalue == 0)
								return (PlayerType.User);
						else
								return (PlayerType.Opponent);
				}



				#endregion

				#region operator overloading
				/// <summary>
				/// Tests the value, not identity, so !User gives Opponent.
				/// </summary>
				public static PlayerType operator ! (PlayerType pt)
				{
						if (pt.IntValue == 0)
						{
								return (PlayerType.Opponent);
						}
						return (PlayerType.User);
				}
				#endregion


				#endregion

		}
}
