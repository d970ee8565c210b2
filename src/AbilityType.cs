using System;

/// <summary>
/// The kind of a move. Values are flags, so a buff can name several kinds and is checked with
/// (Move &amp; type) &gt; 0; None is 0 and means any kind.
/// </summary>
[Flags]
public enum AbilityType {
	None = 0,
	Strike = 1,
	Submission = 1 << 1,
	Finisher = 1 << 2,
	Passive = 1 << 3
}
