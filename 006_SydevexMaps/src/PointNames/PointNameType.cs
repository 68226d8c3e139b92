/*
 * Settings for one naming scheme: number, uppercase Greek or lowercase Greek letters, with prefix,
 * suffix, text height, layer and style. Counters are kept in a static dictionary keyed by value
 * equality, so equally configured instances share one counter. SetCurrentIndex also keeps every
 * member of any group containing this type in step. ComposeName turns the current counter, offset
 * by SkipIndex, into text. InitIndexes clears every counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevex.Maps.PointNames
{
	public class PointNameType
	{
		private static readonly string[] Upper = new string[24]
		{
			"Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ",
			"Λ", "Μ", "Ν", "Ξ", "Ο", "Π", "Ρ", "Σ", "Τ", "Υ",
			"Φ", "Χ", "Ψ", "Ω"
		};

		private static readonly string[] Lower = new string[24]
		{
			"α", "β", "γ", "δ", "ε", "ζ", "η", "θ", "ι", "κ",
			"λ", "μ", "ν", "ξ", "ο", "π", "ρ", "σ", "τ", "υ",
			"φ", "χ", "ψ", "ω"
		};

		/// <summary>
		/// Keyed by Equals, so instances with identical settings share a single entry.
		/// </summary>
		private static Dictionary<PointNameType, int> indexes = new Dictionary<PointNameType, int>();

		public PointNameTypeEnum Type { get; set; } = PointNameTypeEnum.Number;

		public string Layer { get; set; } = "0";

		public string TextStyle { get; set; } = "STANDARD";

		public static List<List<PointNameType>> PointNameTypeGroups { get; set; } = new List<List<PointNameType>>();

		public int SkipIndex { get; set; }

		public string Prefix { get; set; }

		public string Suffix { get; set; }

		public double TextHeight { get; set; }

		public object UserData { get; set; }

		public static void InitIndexes()
		{
			PointNameType.indexes = new Dictionary<PointNameType, int>();
		}

		public override bool Equals(object obj)
		{
			PointNameType pointNameType = obj as PointNameType;
			if (pointNameType != null && this.Type == pointNameType.Type && this.Prefix == pointNameType.Prefix && this.Suffix == pointNameType.Suffix && this.TextHeight == pointNameType.TextHeight && this.Layer == pointNameType.Layer)
			{
				return this.TextStyle == pointNameType.TextStyle;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Hashes only Type and Prefix. Both are compared in Equals, so equal objects hash
			// alike.
			return (unchecked(1249406046 * -1521134295) + this.Type.GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Prefix);
		}

		public override string ToString()
		{
			return string.Join(", ", this.Prefix, this.Type.ToString());
		}

		public int GetCurrentIndex()
		{
			if (PointNameType.indexes.ContainsKey(this))
			{
				return PointNameType.indexes[this];
			}
			// An unseen type starts at 0 and is recorded.
			PointNameType.indexes.Add(this, 0);
			return 0;
		}

		public void SetCurrentIndex(int index)
		{
			PointNameType.indexes[this] = index;
			// Every group whose members equal this type has all its members set to the same
			// counter, so grouped types draw from one sequence.
			foreach (List<PointNameType> group in (from x in PointNameType.PointNameTypeGroups
				where x.Contains(this)
				select x).ToList())
			{
				foreach (PointNameType member in group)
				{
					PointNameType.indexes[member] = index;
				}
			}
		}

		public string ComposeName()
		{
			int index = this.GetCurrentIndex();
			// The skip offsets only the displayed name. The stored counter is unchanged.
			index += this.SkipIndex;
			string text;
			if (this.Type == PointNameTypeEnum.Number)
			{
				// The counter is zero-based, so index 0 shows as "1".
				text = (index + 1).ToString();
			}
			else if (this.Type == PointNameTypeEnum.Greek)
			{
				int letter = index % PointNameType.Upper.Length;
				// Letters cycle through the 24-letter alphabet with a cycle number appended after
				// the first pass. For example, index 25 gives "Β1".
				text = ((index / PointNameType.Upper.Length == 0) ? PointNameType.Upper[letter] : (PointNameType.Upper[letter] + Convert.ToString(index / PointNameType.Upper.Length)));
			}
			else
			{
				if (this.Type != PointNameTypeEnum.alpha)
				{
					throw new NotImplementedException();
				}
				int letter = index % PointNameType.Lower.Length;
				text = ((index / PointNameType.Lower.Length == 0) ? PointNameType.Lower[letter] : (PointNameType.Lower[letter] + Convert.ToString(index / PointNameType.Lower.Length)));
			}
			return this.Prefix + text + this.Suffix;
		}
	}
}
