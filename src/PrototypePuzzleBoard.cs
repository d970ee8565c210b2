/*
 * Builds a 7x7 board of gem tiles from the children of a grid layout and picks random three-tile
 * lines on it. Init runs once, either called directly or from Update when ShouldInitialize is set.
 * GetFakeMatch and GetNeighborGems read GemBoardObjects, so Init must run before they are called.
 * GetFakeMatch never picks a corner as the centre of a line.
 */
using System.Collections.Generic;
using UnityEngine;
using MisaFen;
using UnityEngine.UI;

public class PrototypePuzzleBoard : MisaFen.Singleton<PrototypePuzzleBoard> {
    public GridLayoutGroup PuzzleGrid;
    public bool ShouldInitialize;
    public bool IsInitialized;

    /// <summary>
    /// There is one list per row, and after Init each list holds that row's tiles in column order.
    /// </summary>
    public List<PrototypeGemTile>[] GemBoardObjects = new List<PrototypeGemTile>[7];

    void Update() {
        if(ShouldInitialize && !IsInitialized) {
            Init();
            ShouldInitialize = false;
        }
    }

    public void Init() {
        // This guard makes repeated calls do nothing, so the renaming below happens only once.
        if(IsInitialized) {
            return;
        }

        for(int i = 0; i < GemBoardObjects.Length; i++) {
            GemBoardObjects[i] = new List<PrototypeGemTile>();
        }

        var objCount = 0;
        var puzzleGems = PuzzleGrid.GetComponentsInChildren<PrototypeGemTile>();
        for(int i = 0; i < puzzleGems.Length; i++) {
            var row = i / 7;
            var col = i % 7;
            // A tile is found by a name ending in a space and its index, so hierarchy order does
            // not matter. For example, "Gem 9" goes to row 1, column 2, because 9/7 is 1 and 9%7
            // is 2.
            var gem = System.Array.Find(puzzleGems, m => m.name.EndsWith(" " + i));
            GemBoardObjects[row].Add(gem);
            gem.name = "Gem_R" + row + "C" + col;
            gem.row = row;
            gem.col = col;
            objCount++;
        }

        IsInitialized = true;
    }

    /// <summary>
    /// With a forced type, this picks a random tile of that type that is not on a corner and
    /// returns its line. Without a forced type, it rerolls random positions until one is not a
    /// corner.
    /// </summary>
    public List<PrototypeGemTile> GetFakeMatch(ProtoGemEnum forceGemType = ProtoGemEnum.None) {
        var rand = UnityEngine.Random.Range(0, GemBoardObjects.Length);
        // The column range comes from row 0's count, so every row is expected to be as long as row
        // 0.
        var rand2 = UnityEngine.Random.Range(0, GemBoardObjects[0].Count);

        var candidatesWithGivenGemEnum = new List<PrototypeGemTile>();

        int totalMatchesFound = 0;

        if(forceGemType != ProtoGemEnum.None) {
            for(int r = 0; r < GemBoardObjects.Length; r++) {
                var matches = GemBoardObjects[r].FindAll(m => m.GemType == forceGemType);
                totalMatchesFound += matches.Count;

                foreach(var match in matches) {
                    if((match.row == 0 && match.col == 0) ||
                        (match.row == 0 && match.col == 6) ||
                        (match.row == 6 && match.col == 0) ||
                        (match.row == 6 && match.col == 6)) {

                        continue;
                    }
                    candidatesWithGivenGemEnum.Add(match);
                }
            }

            if(candidatesWithGivenGemEnum.Count == 0) {
                // Falls back to an unforced pick, so a type that is missing from the board, or
                // sits only on corners, still yields a line.
                return GetFakeMatch();
            }
            var rand3 = UnityEngine.Random.Range(0, candidatesWithGivenGemEnum.Count);
            
            return GetNeighborGems(candidatesWithGivenGemEnum[rand3].row, candidatesWithGivenGemEnum[rand3].col);
        } else {
            // A corner has no full line of three through it in either direction, and
            // GetNeighborGems needs one.
            while(true) {
                if((rand == 0 && rand2 == 0) ||
                    (rand == 0 && rand2 == 6) ||
                    (rand == 6 && rand2 == 0) ||
                    (rand == 6 && rand2 == 6)) {
                    rand = UnityEngine.Random.Range(0, GemBoardObjects.Length);
                    rand2 = UnityEngine.Random.Range(0, GemBoardObjects[0].Count);
                } else {
                    return GetNeighborGems(rand, rand2);
                }
            }
        }
    }

    /// <summary>
    /// Returns three tiles centred on the given cell. Inner columns give left, centre and right;
    /// columns 0 and 6 give above, centre and below. For example, (0,3) gives (0,2),(0,3),(0,4),
    /// and (3,0) gives (2,0),(3,0),(4,0).
    /// </summary>
    public List<PrototypeGemTile> GetNeighborGems(int row, int col) {
        bool canCheckHorizontal = true;

        if(col == 0 || col == 6) {
            canCheckHorizontal = false;
        }

        var candidates = new List<PrototypeGemTile>();
        if(canCheckHorizontal) {
            candidates.Add(GemBoardObjects[row][col - 1]);
            candidates.Add(GemBoardObjects[row][col]);
            candidates.Add(GemBoardObjects[row][col + 1]);
        } else {
            candidates.Add(GemBoardObjects[row - 1][col]);
            candidates.Add(GemBoardObjects[row][col]);
            candidates.Add(GemBoardObjects[row + 1][col]);
        }

        return candidates;
    }
}
