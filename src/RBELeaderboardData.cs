/*
 * Loads leaderboard reward tiers from the db_RBELeaderboards.json blueprint and answers rank
 * lookups against them. ParseRows walks the rows in order and starts a new RBELeaderboardData
 * whenever the RBELeaderboardID changes. Each row becomes an RBELeaderboardEntry that holds an
 * inclusive rank range and its rewards. The current and next tier methods scan a board's entries
 * in their stored row order, so a board's rows must sit next to each other in the file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MisaFen;

public class RBELeaderboardEntry : RBEBoardEntry
{
	private string _LeaderboardID;

	private int _LeaderboardMin;

	private int _LeaderboardMax;



	public RBELeaderboardEntry( LoadableData parent, Dictionary< string, object> dict )
	{
		_LeaderboardID = TFUtils.LoadString( dict, "RBELeaderboardID", string.Empty );

		_LeaderboardMin = TFUtils.LoadInt( dict, "LeaderboardMin", 0 );

		_LeaderboardMax = TFUtils.LoadInt( dict, "LeaderboardMax", 0 );

		var rewardsStr = TFUtils.LoadString( dict, "LeaderboardRewards", string.Empty );

		this.BoardType = RBEBoardType.Leaderboard;

		this.AddRewardEntry( parent, rewardsStr );
	}

	public string LeaderboardID
	{
		get{ return _LeaderboardID; }
	}

	public int LeaderboardMin
	{
		get{ return _LeaderboardMin; }
	}

	public int LeaderboardMax
	{
		get{ return _LeaderboardMax; }
	}

	public string GetLeaderboardRankRangeString()
	{
		string ret = string.Empty;

		// A single-rank tier shows one number. For example, min 1 and max 1 gives "1", while min 4
		// and max 10 gives "4-10".
		ret = LeaderboardMin ==  LeaderboardMax ? LeaderboardMax.ToString() : LeaderboardMin + "-" + LeaderboardMax;

		return ret;
	}

}
public class RBELeaderboardData : LoadableData 
{
	private List<RBELeaderboardEntry>		_Entries = new List<RBELeaderboardEntry>();

	public RBELeaderboardData( string milestoneID )
	{
		this.ID = milestoneID;
	}

	public List<RBELeaderboardEntry> LeaderboardEntries
	{
		get { return _Entries; }
	}

	public override void Populate(Dictionary<string, object> dict)
	{

	}

	public void AddLeaderboardEntry( RBELeaderboardEntry entry )
	{
		_Entries.Add( entry );
	}

	public RBELeaderboardEntry GetCurrentLeaderboardEntry( int rank )
	{
		for( int i = 0; i < LeaderboardEntries.Count; i++ )
		{
			var ee = LeaderboardEntries[i];
			// Both bounds are inclusive, and the first matching entry in list order wins.
			if( ee.LeaderboardMin <= rank && ee.LeaderboardMax >= rank )
			{
				return ee;
			}
		}

		return null;
	}

	public RBELeaderboardEntry GetNextLeaderboardEntry( int rank )
	{
		var currEntry = GetCurrentLeaderboardEntry( rank );
		if( currEntry == null )
		{
			// When no tier covers the rank, the last entry is returned. An empty entry list makes
			// this index -1, which throws.
			return LeaderboardEntries[ LeaderboardEntries.Count - 1 ];
		}

		// The scan runs from the end, so the first hit is the last-listed entry whose min is
		// smaller than the current tier's. With tiers 1-1, 2-5 and 6-10 and rank 7, the current
		// tier is 6-10, and the scan returns 2-5. When the current tier already has the smallest
		// min, it returns null.
		for( int i = LeaderboardEntries.Count - 1; i >= 0; i-- )
		{
			var ee = LeaderboardEntries[i];
			if( ee.LeaderboardMin < currEntry.LeaderboardMin )
			{
				return ee;
			}
		}
		
		return null;
	}
}

public class RBELeaderboardDataManager : DataManager<RBELeaderboardDataManager, RBELeaderboardData> 
{

	//=========================================================================
	protected override string BuildFilePath()
	{
		return Path.Combine( "Blueprints", "db_RBELeaderboards.json" );
	}

	//=========================================================================
	static string currentId = "";
	/// <summary>
	/// currentId is static, so it keeps its value between ParseRows calls. The currRBE == null test
	/// makes the first row always start a new board.
	/// </summary>
	protected override void ParseRows( List<object> jlist )
	{

		RBELeaderboardData currRBE = null;
		int level = 0;

		foreach( object oo in jlist )
		{
			var jdict = (Dictionary<string, object>)oo;

			var id = TFUtils.LoadString( jdict, "RBELeaderboardID", string.Empty );
			if ( currRBE == null || id != currentId ) 
			{
				level = 1;
				currRBE = new RBELeaderboardData( id );
				this.AddToDatabase( currRBE, jdict );
			} 
			else 
			{
				level++;
			}

			currentId = id;


			var rbeEntry = new RBELeaderboardEntry( currRBE, jdict );
			currRBE.AddLeaderboardEntry( rbeEntry );
		}

	}

}
