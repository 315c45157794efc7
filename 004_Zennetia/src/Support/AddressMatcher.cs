/*
 * Expands a free-text address into alternative forms by splitting off known leading affixes,
 * loaded per country from a repository. TryExpandAddress lowercases the input and hands it to
 * FindCandidates, which splits it first by prefix and then by suffix, including within each prefix
 * remainder. BuildAddresses then recombines each candidate with every alias of its affixes.
 * FindAffixMatches does the lookup: a first-character index gives a start position in the affix
 * array, and it scans backward from there. Instances only read the tables set in the constructor.
 */
using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Support
{
	internal class AddressMatcher
	{
		const int MinPrefixLength = 3;
		
		private string[] prefixes;
		private string[] suffixes;
		/// <summary>
		/// Maps a first character to the position in prefixes where FindAffixMatches starts its
		/// backward scan; the constructor replaces this initial empty dictionary.
		/// </summary>
		private Dictionary<char, int> prefixIndex = new Dictionary<char, int>();
		/// <summary>
		/// Keyed by lowercase affix; each list holds alternative forms that BuildAddresses
		/// substitutes for that affix.
		/// </summary>
		private Dictionary<string, List<string>> prefixAliases = new Dictionary<string, List<string>>();
		private Dictionary<char, int> suffixIndex = new Dictionary<char, int>();
		private Dictionary<string, List<string>> suffixAliases = new Dictionary<string, List<string>>();
		

		public AddressMatcher(UInt32 repositoryId, Country country)
		{
			SimpleRepository repository;
			// All six tables come from the same repository and country, so each index position
			// refers to the affix array loaded alongside it.
			repository = SimpleRepository.GetRepository(repositoryId);
			prefixes = repository.GetPrefixes(country).ToArray();
			prefixIndex = repository.GetPrefixIndex(country);
			prefixAliases = repository.GetPrefixAliases(country);
			suffixes = repository.GetSuffixes(country).ToArray();
			suffixIndex = repository.GetSuffixIndex(country);
			suffixAliases = repository.GetSuffixAliases(country);
		}
		
		
		/// <summary>
		/// Returns true when at least one candidate has a non-empty prefix or suffix. coreNames
		/// receives the core name of each candidate plus the lowercased input, gathered through a
		/// Set. addresses receives every recombined alias form.
		/// </summary>
		public bool TryExpandAddress(string input, out string[] coreNames, out Set<string> addresses)
		{
			AddressCandidate[] candidates;

			// FindAffixMatches compares input[0] against lowercased affix characters, so the input
			// must already be lowercase.
			input = input.ToLower();
			candidates = FindCandidates(input);

			coreNames = ArrayUtils.ConvertAll(candidates, GetCoreName);
			Set<string> uniqueNames = new Set<string>();
			uniqueNames.AddRange(coreNames);
			uniqueNames.Add(input);
			coreNames = uniqueNames.ToArray();

			bool hasAffix = false;
			addresses = new Set<string>();
			foreach (AddressCandidate candidate in candidates)
			{
				if (!String.IsNullOrEmpty(candidate.prefix) || !String.IsNullOrEmpty(candidate.suffix))
				{
					hasAffix = true;
				}

				var candidateAddresses = BuildAddresses(candidate);
				addresses.AddRange(candidateAddresses);
			}
			
			return hasAffix;
		}
		
		private AddressCandidate[] FindCandidates(string input)
		{
			List<AddressCandidate> result = MatchPrefixes(input);
			result.AddRange(MatchSuffixes(input, null));
			if (result.Count == 0)
			{
				result.Add(new AddressCandidate { coreName = input });
			}
			return result.ToArray();
		}
		
		/// <summary>
		/// The first match is always the input itself, which gives a candidate with an empty prefix
		/// and the whole input as its core. Suppose ' ' is a split character and "rue" is a prefix:
		/// for "rue paris" the match " paris" gives core "paris", and the prefix is the input with
		/// "paris" removed, "rue". Each candidate's core is then searched for suffixes.
		/// </summary>
		private List<AddressCandidate> MatchPrefixes(string input)
		{
			List<AddressCandidate> result = new List<AddressCandidate>();
			string[] matches = FindAffixMatches(input, prefixes, prefixIndex);
			if(matches.Length > 0)
			{
				foreach (string match in matches)
				{
					string coreName = match.Trim();
					AddressCandidate candidate;
					candidate = new AddressCandidate { prefix = String.IsNullOrEmpty(coreName) ? String.Empty : input.Replace(coreName, String.Empty).Trim(DrillDownGeoCoder.SplitChars), coreName = coreName.Trim(DrillDownGeoCoder.SplitChars) };
					result.Add(candidate);
					result.AddRange(MatchSuffixes(candidate.coreName, candidate));
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// With a parent, only separator matches (those with a leading space) are kept, and the
		/// parent's prefix is carried over. Without a parent, every match, including the unchanged
		/// input, becomes a candidate whose suffix is whatever Replace leaves of the input.
		/// </summary>
		private List<AddressCandidate> MatchSuffixes(string input, AddressCandidate parent)
		{
			List<AddressCandidate> result = new List<AddressCandidate>();
			string[] matches = FindAffixMatches(input, suffixes, suffixIndex);
			if(matches.Length > 0)
			{
				foreach (string match in matches)
				{
					if(parent != null && match.StartsWith(" "))
					{
						result.Add(new AddressCandidate { prefix = parent.prefix, suffix = parent.coreName.Replace(match, String.Empty).Trim(DrillDownGeoCoder.SplitChars), coreName = match.Trim(DrillDownGeoCoder.SplitChars) });
					}
					else if (parent == null)
					{
						result.Add(new AddressCandidate { suffix = String.IsNullOrEmpty(match) ? String.Empty : input.Replace(match, String.Empty).Trim(DrillDownGeoCoder.SplitChars), coreName = match.Trim(DrillDownGeoCoder.SplitChars) });
					}
				}
			}
			
			return result;
		}

		/// <summary>
		/// Returns the input first, followed by the remainder after each affix the input begins
		/// with. A remainder found through a split character gets a leading space, which
		/// MatchSuffixes relies on. A plain remainder is only tried for affixes of three or more
		/// characters, and only while nothing has been found yet.
		/// </summary>
		private static string[] FindAffixMatches(string input, string[] affixes, Dictionary<char, int> index)
		{
			int position;
			bool found;
			List<string> result;

			var lookup = new LookupClosure();
			lookup.input = input;

			found = false;
			// An empty input, or a first character that is missing from the index, yields just the
			// input.
			if (lookup.input.Length == 0 ||
				!index.TryGetValue(lookup.input[0], out position))
			{
				return new string[] { lookup.input };
			}
			
			result = new List<string>();
			result.Add(lookup.input);
			
			// Walks backward from the indexed position for as long as the affixes begin with the
			// input's first character.
			while (position >= 0 &&
				   position < affixes.Length &&
				   affixes[position].ToLower()[0] == lookup.input[0])
			{
				var prefixMatch = new PrefixClosure();
				prefixMatch.lookup = lookup;
				prefixMatch.candidatePrefix = affixes[position];

				// Collects each split character that directly follows this affix in the input.
				char[] separators = ArrayUtils.FindAll(DrillDownGeoCoder.SplitChars, prefixMatch.MatchesNextChar);

				foreach (char separator in separators)
				{
					result.Add(" " + lookup.input.Substring(prefixMatch.candidatePrefix.Length).Trim(DrillDownGeoCoder.SplitChars));
					found = true;
				}
				
				if (prefixMatch.candidatePrefix.Length >= 3 && !found && lookup.input.StartsWith(prefixMatch.candidatePrefix))
				{
					string remainder = lookup.input.Substring(prefixMatch.candidatePrefix.Length);
					if (!String.IsNullOrEmpty(remainder))
					{
						result.Add(remainder);
						found = true;
					}
				}
				
				position--;
				if (lookup.input.ToLower()[0] != prefixMatch.candidatePrefix.ToLower()[0])
				{
					break;
				}
			}
			
			return result.ToArray();
		}
		
		/// <summary>
		/// Forms the cross product of prefix and suffix variants. For example, a prefix with two
		/// aliases and a null suffix gives 3 × 1 = 3 addresses. Empty parts are dropped before the
		/// parts are joined with spaces in prefix, suffix, core order.
		/// </summary>
		private List<string> BuildAddresses(AddressCandidate candidate)
		{
			List<string> result = new List<string>();
			List<string> prefixVariants = GetAliases(candidate.prefix, prefixAliases);
			List<string> suffixVariants = GetAliases(candidate.suffix, suffixAliases);
			foreach (string prefix in prefixVariants)
			{
				foreach (string suffix in suffixVariants)
				{
					var parts = new String[] { prefix, suffix, candidate.coreName };
					var nonEmptyParts = ArrayUtils.FindAll(parts, IsNotEmpty);
					var address = String.Join(" ", nonEmptyParts);
					result.Add(DrillDownGeoCoder2.NormalizeAddress(address));
				}
			}
			return result;
		}
		
		/// <summary>
		/// A null affix still yields one empty entry, so the nested loops in BuildAddresses run at
		/// least once. Otherwise the affix comes first, followed by any aliases looked up by its
		/// lowercase form.
		/// </summary>
		private List<string> GetAliases(string affix, Dictionary<string, List<string>> aliases)
		{
			List<string> result = new List<string>();
			if (affix != null)
			{
				result.Add(affix);
				if (aliases.ContainsKey(affix.ToLower()))
				{
					result.AddRange(aliases[affix.ToLower()]);
				}
			}
			else
			{
				result.Add(String.Empty);
			}
			return result;
		}
		
		private static string GetCoreName(AddressCandidate candidate)
		{
			return candidate.coreName;
		}
		
		private static bool IsNotEmpty(string value)
		{
			return !String.IsNullOrEmpty(value);
		}
		
		
		
		/// <summary>
		/// One split of the input; prefix or suffix is null or empty when that part is absent.
		/// </summary>
		private class AddressCandidate
		{
			public string prefix;
			public string suffix;
			public string coreName;
		}
		
		
		/// <summary>
		/// Predicate state for ArrayUtils.FindAll: MatchesNextChar tests whether the input starts
		/// with the candidate affix followed by the given character.
		/// </summary>
		private sealed class PrefixClosure
		{
			public string candidatePrefix;
			public LookupClosure lookup;
			
			public bool MatchesNextChar(char next)
			{
				return lookup.input.StartsWith(candidatePrefix + next.ToString());
			}
		}
		
		private sealed class LookupClosure 
		{
			public string input;
		}
	}
}
