/*
 * Builds two word lists for a country from a resource (prohibited words and exact matches), each
 * with a first-character index and a table of related strings, and uses them to list variants of a
 * street string. ExpandAddressWords splits the string into words and replaces its last word with
 * matches from either list. When the last word has exact-match hits, it also combines the
 * second-to-last word with them. Lookup does the scans for both lists, and IsKnownWord
 * binary-searches the arrays, which the constructor sorts.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

#endregion

namespace Support
{
	internal class DrillDownIndex
	{
		#region Fields

		private string[] prohibitedWords;
		/// <summary>
		/// Maps a first character to the index in prohibitedWords where Lookup starts its backward
		/// scan.
		/// </summary>
		private Dictionary<char, int> prohibitedWordIndexes;
		/// <summary>
		/// For a matched word, the further strings Lookup returns along with it.
		/// </summary>
		private Dictionary<string, List<string>> prohibitedPrefixes;

		private string[] exactMatches;
		private Dictionary<char, int> exactMatchIndexes;
		private Dictionary<string, List<string>> exactMatchPrefixes;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a DrillDownIndex from a resource id and a country
		/// </summary>
		/// <param name="fileId">the resource id</param>
		/// <param name="country">the country</param>
		public DrillDownIndex(uint fileId, Country country)
		{
			var sr = SimpleRepository.FromResourceId(fileId);

			this.prohibitedWords = sr.ProhibitedWords(country).ToArray();
			this.prohibitedWordIndexes = sr.ProhibitedWordIndexes(country);
			this.prohibitedPrefixes = sr.ProhibitedPrefixes(country);

			this.exactMatches = sr.ExactMatches(country).ToArray();
			this.exactMatchIndexes = sr.ExactMatchIndexes(country);
			this.exactMatchPrefixes = sr.ExactMatchPrefixes(country);

			// Ordinal sorting is what lets IsKnownWord binary-search these arrays.
			Array.Sort(prohibitedWords, delegate(string first, string second)
			{
				return string.CompareOrdinal(first, second);
			});

			Array.Sort(exactMatches, delegate(string first, string second)
			{
				return string.CompareOrdinal(first, second);
			});
		}

		#endregion

		#region Methods

		/// <summary>
		/// Splits SS into Prefix and word
		/// </summary>
		public Set<DrillDownMatch> ExpandAddressWords(string streetStr, bool isPrefix)
		{
			Set<DrillDownMatch> perms = new Set<DrillDownMatch>();

			var locations = new List<int>();
			bool notsplit = true;
			// Records the start index of each word: a position that is not a split character and
			// follows a split character or the start of the string.
			for (int i = 0; i < streetStr.Length; i++)
			{
				if (Array.IndexOf(DrillDownGeoCoder.SplitChars, streetStr[i]) == -1)
				{
					if (notsplit)
						locations.Add(i);

					notsplit = false;
				}
				else
				{
					notsplit = true;
				}
			}

			// With zero or one word there is nothing to substitute, so only the input itself is
			// returned.
			if (locations.Count <= 1)
			{
				perms.Add(new DrillDownMatch { Text = streetStr, IsExact = true });
				return perms;
			}

			// If the space is a split character, "a b c" gives locations [0,2,4], lastWord "c",
			// twoWordsFromEnd "a b ", and with three or more words predirMaybe "b" and
			// streetPrefix "a ".
			var lastWord = streetStr.Substring(locations[locations.Count - 1]);
			var twoWordsFromEnd = streetStr.Substring(0, locations[locations.Count - 1]);

			string predirMaybe = null;
			string streetPrefix = null;

			if (locations.Count > 2)
			{
				predirMaybe = streetStr
					.Substring(locations[locations.Count - 2])
					.Split(DrillDownGeoCoder.SplitChars)[0];
				streetPrefix = streetStr.Substring(0, locations[locations.Count - 2]);
			}

			perms.Add(new DrillDownMatch { Text = streetStr, IsExact = true });

			#region First calculate valid prefix/suffix combos

			Set<string> prefix = Lookup(lastWord, isPrefix,
				this.prohibitedWords, this.prohibitedWordIndexes, this.prohibitedPrefixes);

			// The last word matching itself would only repeat the unchanged input.
			prefix.Remove(lastWord);

			perms.AddRange(ArrayUtils.ConvertAll<string, DrillDownMatch>(prefix, delegate(string p) { return new DrillDownMatch { Text = twoWordsFromEnd + p, IsExact = true }; }));

			#endregion

			#region Then calculate valid suffixes.

			Set<string> suffix = Lookup(lastWord, isPrefix,
				this.exactMatches, this.exactMatchIndexes, this.exactMatchPrefixes);

			// Exact-match substitutions are marked not exact, unlike prohibited-list ones.
			perms.AddRange(ArrayUtils.ConvertAll<string, DrillDownMatch>(suffix, delegate(string p) { return new DrillDownMatch { Text = twoWordsFromEnd + p, IsExact = false }; }));

			#endregion

			// Needs at least three words and some exact-match hit; the second-to-last word must
			// equal a prohibited word exactly, and each hit then yields streetPrefix + that word +
			// a space + the hit.
			if (suffix.Count > 0 && predirMaybe != null)
			{
				var predir = Lookup(predirMaybe, false,
					this.prohibitedWords, this.prohibitedWordIndexes, this.prohibitedPrefixes);

				if (predir.Count > 0)
				{
					foreach (string p in predir)
					{
						foreach (string p2 in suffix)
						{
							perms.Add(new DrillDownMatch { Text = streetPrefix + p + " " + p2, IsExact = false });
						}
					}
				}
			}

			return perms;
		}

		private static Set<string> Lookup(string wrd, bool onlyMatchPrefix, string[] words, Dictionary<char, int> letterLocations, Dictionary<string, List<string>> prefixes)
		{
			// The trimmed word must keep at least one character, because wrd[0] is read next.
			wrd = wrd.Trim(DrillDownGeoCoder.SplitChars);

			var results = new Set<string>();

			int index;
			if (letterLocations.TryGetValue(wrd[0], out index))
			{
				// Walks backwards from the indexed position and stops at index 0 or at the first
				// word with a different first letter.
				for (; index >= 0; index--)
				{
					string checkWord = words[index];

					if (checkWord[0] != wrd[0])
						break;

					// With onlyMatchPrefix any listed word starting with wrd matches; otherwise
					// only an equal one does.
					if ((onlyMatchPrefix && checkWord.StartsWith(wrd)) || (!onlyMatchPrefix && checkWord == wrd))
					{
						results.Add(checkWord);

						if (prefixes.ContainsKey(checkWord))
							results.AddRange(prefixes[checkWord]);
					}
				}
			}

			return results;
		}

		/// <summary>
		/// Returns true if the word is either a prohibited or exact match word.
		/// </summary>
		/// <param name="word">the word to lookup.</param>
		/// <returns>true if the word is either a prohibited or exact match word.</returns>
		public bool IsKnownWord(string word)
		{
			// Only lowercase list entries can ever be found.
			word = word.ToLower();

			return Array.BinarySearch(exactMatches, word) >= 0
				|| Array.BinarySearch(prohibitedWords, word) >= 0;
		}

		#endregion

		/// <summary>
		/// Represents a mutation
		/// </summary>
		public class DrillDownMatch
		{
			/// <summary>
			/// The string with mutations applied.
			/// </summary>
			public string Text;

			/// <summary>
			/// True for the input and prohibited-list substitutions, false for exact-match ones and
			/// predirection combinations.
			/// </summary>
			public bool IsExact;
		}
	}
}
