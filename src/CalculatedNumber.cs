/*
 * Builds a number as a ledger of named steps. Each composite keeps a running value plus the list
 * of entries that produced it, so the value can be replayed, retuned by step type and printed as
 * an indented breakdown. Entries are applied in list order starting from 0: additive ones add
 * their value and multiplicative ones multiply the total. Composites can nest inside other
 * composites. A group holds one composite per index, and the damage and healing pair holds two
 * groups that share an ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CalculatedNumberEntry
{
	public string type { get; protected set; }
	public float value { get; protected set; }
	public bool addOrMultiply { get; protected set; }

	protected CalculatedNumberEntry(float value = 0f, string type = null, bool addOrMultiply = true)
	{
		this.type = type;
		this.value = value;
		this.addOrMultiply = addOrMultiply;
	}

	public virtual string ToString(int indent = 0)
	{
		// Example: a multiply entry 1.5 of type "Crit" prints "x1.5 Crit", and an add of 10 with
		// no type prints "10 null". Each indent level prefixes four spaces.
		string text = string.Format("{0}{1} {2}", (!this.addOrMultiply) ? "x" : string.Empty, this.value.ToString("0.##"), (!string.IsNullOrEmpty(this.type)) ? this.type : "null");
		if (indent > 0)
		{
			text = text.PadLeft(text.Length + indent * 4);
		}
		return text;
	}
}

public class CalculatedNumberSingle : CalculatedNumberEntry
{
	public CalculatedNumberSingle(float value = 0f, string type = null, bool addOrMultiply = true) : base(value, type, addOrMultiply)
	{
	}

	public void Set(float value)
	{
		this.value = value;
	}
}

public class CalculatedNumberComposite : CalculatedNumberEntry
{
	private List<CalculatedNumberEntry> entries = new List<CalculatedNumberEntry>();

	public CalculatedNumberComposite(string type = null, bool addOrMultiply = true) : base(0f, type, addOrMultiply)
	{
	}

	public int EntryCount()
	{
		return this.entries.Count;
	}

	public void Reset()
	{
		this.value = 0f;
		this.entries.Clear();
	}

	public void Set(string type, float value, bool forced = false)
	{
		// The change is stored as an additive entry, so a replay reproduces the set value. For
		// example, 7.6 rounded records +0.4 under "Round". A change within epsilon adds nothing
		// unless forced.
		float num = value - this.value;
		if (!forced)
		{
			if (Math.Abs(num) < Mathf.Epsilon)
			{
				return;
			}
		}
		this.value = value;
		this.entries.Add(new CalculatedNumberSingle(num, type, true));
	}

	public void Add(string type, float value, bool forced = false)
	{
		if (!forced)
		{
			if (Math.Abs(value) < Mathf.Epsilon)
			{
				return;
			}
		}
		this.value += value;
		this.entries.Add(new CalculatedNumberSingle(value, type, true));
	}

	public void Multiply(string type, float value, bool forced = false)
	{
		// Multiplying by 1 changes nothing, so it is skipped unless forced, just as Add skips 0.
		if (!forced)
		{
			if (Math.Abs(value - 1f) < Mathf.Epsilon)
			{
				return;
			}
		}
		this.value *= value;
		this.entries.Add(new CalculatedNumberSingle(value, type, false));
	}

	public void Apply(CalculatedNumberComposite calculatedValue, bool forced = false)
	{
		// A composite that is already an entry is not added again. It is dropped if it has become
		// empty, and then the total is replayed. The replay isn't recursive, so the child's own
		// value must already be current.
		if (this.entries.Contains(calculatedValue))
		{
			if (calculatedValue.entries.Count == 0)
			{
				this.entries.Remove(calculatedValue);
			}
			this.Recalculate(false);
			return;
		}
		if (!forced)
		{
			if (calculatedValue.addOrMultiply && Math.Abs(calculatedValue.value) < Mathf.Epsilon)
			{
				return;
			}
			if (!calculatedValue.addOrMultiply && Math.Abs(calculatedValue.value - 1f) < Mathf.Epsilon)
			{
				return;
			}
		}
		// The child's current value is folded in as an add or a multiply according to the child's
		// own flag.
		if (calculatedValue.addOrMultiply)
		{
			this.value += calculatedValue.value;
		}
		else
		{
			this.value *= calculatedValue.value;
		}
		this.entries.Add(calculatedValue);
	}

	public void Round()
	{
		this.Set("Round", Mathf.Round(this.value), false);
	}

	public void RoundUp()
	{
		this.Set("RoundUp", Mathf.Ceil(this.value), false);
	}

	public void RoundDown()
	{
		this.Set("RoundDown", Mathf.Floor(this.value), false);
	}

	/// <summary>
	/// Order matters: [+5, x2] replays to 10, but [x2, +5] replays to 5.
	/// </summary>
	public void Recalculate(bool recursive = false)
	{
		this.value = 0f;
		foreach (CalculatedNumberEntry calculatedNumberEntry in this.entries)
		{
			if (recursive)
			{
				CalculatedNumberComposite calculatedNumberComposite = calculatedNumberEntry as CalculatedNumberComposite;
				if (calculatedNumberComposite != null)
				{
					calculatedNumberComposite.Recalculate(recursive);
				}
			}
			if (calculatedNumberEntry.addOrMultiply)
			{
				this.value += calculatedNumberEntry.value;
			}
			else
			{
				this.value *= calculatedNumberEntry.value;
			}
		}
	}

	/// <summary>
	/// Every single entry of the given type takes newValue, and the total is rebuilt in the same
	/// pass. Unless forced, entries that would become identity (0 for add, 1 for multiply) are
	/// removed, and i-- keeps the loop on the element that shifted into place. Entries made by Set
	/// hold deltas, so their delta is replaced.
	/// </summary>
	public void UpdateValues(string type, float newValue, bool recursive = false, bool forced = false)
	{
		this.value = 0f;
		for (int i = 0; i < this.entries.Count; i++)
		{
			CalculatedNumberEntry calculatedNumberEntry = this.entries[i];
			if (recursive)
			{
				CalculatedNumberComposite calculatedNumberComposite = calculatedNumberEntry as CalculatedNumberComposite;
				if (calculatedNumberComposite != null)
				{
					calculatedNumberComposite.UpdateValues(type, newValue, recursive, forced);
				}
			}
			if (calculatedNumberEntry.type == type)
			{
				CalculatedNumberSingle calculatedNumberSingle = calculatedNumberEntry as CalculatedNumberSingle;
				if (calculatedNumberSingle != null)
				{
					if (!forced)
					{
						if (calculatedNumberEntry.addOrMultiply && Math.Abs(newValue) < Mathf.Epsilon)
						{
							this.entries.RemoveAt(i);
							i--;
							continue;
						}
						if (!calculatedNumberEntry.addOrMultiply && Math.Abs(newValue - 1f) < Mathf.Epsilon)
						{
							this.entries.RemoveAt(i);
							i--;
							continue;
						}
					}
					calculatedNumberSingle.Set(newValue);
				}
			}
			if (calculatedNumberEntry.addOrMultiply)
			{
				this.value += calculatedNumberEntry.value;
			}
			else
			{
				this.value *= calculatedNumberEntry.value;
			}
		}
	}

	public int GetFinalValue()
	{
		// Mathf.RoundToInt rounds halves to even, so 2.5 gives 2.
		return Mathf.RoundToInt(this.value);
	}

	public override string ToString(int indent = 0)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(base.ToString(indent));
		foreach (CalculatedNumberEntry calculatedNumberEntry in this.entries)
		{
			stringBuilder.AppendLine();
			stringBuilder.Append(calculatedNumberEntry.ToString(indent + 1));
		}
		return stringBuilder.ToString();
	}
}

public class CalculatedNumberGroup
{
	public string ID;

	public List<CalculatedNumberComposite> numbers = new List<CalculatedNumberComposite>();

	public CalculatedNumberGroup(string ID)
	{
		this.ID = ID;
	}

	public CalculatedNumberComposite Apply(int index, CalculatedNumberComposite entry)
	{
		// The list is padded with nulls up to the index. For example, index 3 on an empty list
		// adds four slots, and the slot at 3 then gets a new additive composite typed with the
		// group ID.
		while (index >= this.numbers.Count)
		{
			this.numbers.Add(null);
		}
		CalculatedNumberComposite calculatedNumberComposite = this.numbers[index];
		if (calculatedNumberComposite == null)
		{
			CalculatedNumberComposite calculatedNumberComposite2 = new CalculatedNumberComposite(this.ID, true);
			this.numbers[index] = calculatedNumberComposite2;
			calculatedNumberComposite = calculatedNumberComposite2;
		}
		// The apply is not forced, so a new zero-valued additive entry or a 1-valued
		// multiplicative entry is ignored.
		calculatedNumberComposite.Apply(entry, false);
		return calculatedNumberComposite;
	}
}

public class CalculatedDamageAndHealingGroups
{
	public CalculatedNumberGroup damage;

	public CalculatedNumberGroup healing;

	public CalculatedDamageAndHealingGroups(string ID)
	{
		this.damage = new CalculatedNumberGroup(ID);
		this.healing = new CalculatedNumberGroup(ID);
	}
}
