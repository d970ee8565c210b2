/*
 * Holds the two sides of a finished feud, each with its totals and per-member results. Only test
 * population is present: both sides copy the player's own alliance, with random counts, and
 * opponent names get an "Evil " prefix. Sides are created lazily by PopulateSide.
 * PopulateMembersTest assigns members only to a side that already exists, so PopulateSide has to
 * run first.
 */
using System;
using MisaFen;

public class FactionFeudHistory
{
    public DateTime endTime { get; private set; }

    public class Side
    {
        public AllianceData allianceData;
        public int winCount;
        public int injureCount;
        public int teamsCleared;
        public int scoreWon;
        public Member[] members;
    }

    private Side AllianceSide;
    private Side OpponentSide;

    /// <summary>
    /// A value type, so copies held elsewhere do not change when the array entry does.
    /// </summary>
    public struct Member
    {
        public string playerName;
        public int teamTalent;
        public int wrestlerCount;
        public int wrestlerInjuredCount;
        public int scoreWon;
    }

    public void PopulateTest()
    {
        AllianceData myAllianceData = AllianceManager.Instance.PlayerAlliance;

        // Sides are created before the member arrays, because the member fill skips a missing
        // side.
        PopulateSide(myAllianceData, UnityEngine.Random.Range(5, 20), UnityEngine.Random.Range(5, 20), UnityEngine.Random.Range(5, 20), false);
        PopulateSide(myAllianceData, UnityEngine.Random.Range(5, 20), UnityEngine.Random.Range(5, 20), UnityEngine.Random.Range(5, 20), true);
        PopulateMembersTest(false);
        PopulateMembersTest(true);
    }

    public void PopulateMembersTest(bool isOpponent)
    {
        AllianceData myAllianceData = AllianceManager.Instance.PlayerAlliance;
        // One entry for each member ID of the player's alliance, looked up by position.
        Member[] members = new Member[myAllianceData.MemberCount];

        for (int i = 0; i < myAllianceData.MemberCount; ++i)
        {
            AllianceUserData allianceMember = AllianceManager.Instance.GetAllianceUserData(myAllianceData.MemberIds[i]);
            Member member = new Member();
            member.playerName = allianceMember.Name;
            if (isOpponent)
                member.playerName = "Evil " + member.playerName;
            member.teamTalent = (UnityEngine.Random.Range(100, 3000));
            member.wrestlerCount = UnityEngine.Random.Range(1, 12);
            // The integer Random.Range excludes its upper bound, so this is 1 to wrestlerCount-1.
            // When the count is 1, Range(1,1) returns 1.
            member.wrestlerInjuredCount = UnityEngine.Random.Range(1, member.wrestlerCount);
            member.wrestlerCount = UnityEngine.Random.Range(10, 200);

            members[i] = member;
        }

        if (isOpponent == false)
        {
            if (AllianceSide != null)
                AllianceSide.members = members;
        }
        else
        {
            if (OpponentSide != null)
                OpponentSide.members = members;
        }

    }

    /// <summary>
    /// An existing Side is reused, so its members and scoreWon keep their previous values. Only the
    /// alliance and the three counts are overwritten.
    /// </summary>
    public void PopulateSide(AllianceData aData, int wCount, int iCount, int tCleared, bool isOpponent)
    {
        if (!isOpponent)
        {
            if (AllianceSide == null)
            {
                AllianceSide = new Side();
            }
            AllianceSide.allianceData = aData;
            AllianceSide.winCount = wCount;
            AllianceSide.injureCount = iCount;
            AllianceSide.teamsCleared = tCleared;
        }
        else
        {
            if (OpponentSide == null)
            {
                OpponentSide = new Side();
            }
            OpponentSide.allianceData = aData;
            OpponentSide.winCount = wCount;
            OpponentSide.injureCount = iCount;
            OpponentSide.teamsCleared = tCleared;
        }
    }
}
