using System.Collections.Generic;
namespace Zennetia.SyraLor.Internal {
	public class ConfidenceDetails {
		readonly Dictionary<ConfidencePart, int> scores =
			new Dictionary<ConfidencePart, int>();
		readonly Dictionary<ConfidencePart, bool> absentParts =
			new Dictionary<ConfidencePart, bool>();
		
		internal static void ForEachPart(System.Action<ConfidencePart> action) {
			var parts = global::Support.EnumHelper<System.Enum>.GetAllValues<ConfidencePart>();
			foreach (var part in parts) {
				action(part);
			}
		}
		
		/// <summary>
		/// Parts never scored read as 0.
		/// </summary>
		public int this[ConfidencePart which]
		{
			get
			{
				if (scores.ContainsKey(which))
				{
					return scores[which];
				}
				return 0;
			}
			set
			{
				scores[which] = value;
			}
		}

		/// <summary>
		/// Allows you to say that a part not only didn't get a score, but is totally absent, maybe can't be searched for, not
		/// included in the map data, etc
		/// </summary>
		public void SetPartIsAbsent(ConfidencePart part, bool isAbsent)
		{
			absentParts[part] = isAbsent;
		}
		
		/// <summary>
		/// Parts never marked are treated as present.
		/// </summary>
		public bool IsPartAbsent(ConfidencePart part)
		{
			if (!absentParts.ContainsKey(part))
			{
				return false;
			}
			
			return absentParts[part];
		}
		
		/// <summary>
		/// Sums only parts that were set; an int sum can overflow on extreme scores.
		/// </summary>
		public int TotalScore
		{
			get
			{
				var total = 0;
				
				foreach (var i in scores.Values)
				{
					total += i;
				}
				return total;
			}
		}
	}
}
