namespace Support {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Text.RegularExpressions;
	using Zennetia.SyraLor;
	using Zennetia.SyraLor.Repositories;

internal class PostcodeLookup : IDisposable
{
	/// <summary>
	/// Expression used to parse prefix and suffix
	/// </summary>
	private Regex prefixSuffixRegex;

	internal static readonly Regex SplitRegex = new Regex("^(?<prefix>.+)$");

	/// <summary>
	/// Expressions used to validate post codes
	/// </summary>
	private Regex[] validationRegexes = new Regex[0];

	/// <summary>
	/// Native postcode index handles, one per repository.
	/// </summary>
	private IntPtr[] handles;

	/// <summary>
	/// Holds a reference to the callback handed to the native library.
	/// This is just to stop the garbage collector collecting it while
	/// native code still uses it.
	/// </summary>
	private static NativeLookupDelegate callbackReference;


	internal static void RegisterCallback() {
		// The static field keeps the delegate alive for as long as native code may call it; a
		// delegate held only in a local could be collected, leaving the native side calling freed
		// memory.
		callbackReference = new NativeLookupDelegate(SplitCallback);
		NativeBindings.ApplyOptions(callbackReference);
	}

	/// <summary>
	/// Runs when the native engine asks for a code to be split. It returns 1 whenever the country
	/// has a split pattern, even if the code does not match, and 0 with both buffers emptied when
	/// it has none.
	/// </summary>
	private static int SplitCallback(int repositoryId, int country, IntPtr postcode, IntPtr prefix, IntPtr suffix, int bufferSize) {
		SimpleRepository repository = SimpleRepository.FromId((uint)repositoryId);
		Regex regex = repository.GetPostcodeSplitRegex((Country)country);

		string text = StringUtil.ResolveSyraLorString(postcode);

		if(regex != null) {
			Match match = regex.Match(text);

			if(match.Success) {
				string prefixText = match.Groups["prefix"].ToString();
				string suffixText = match.Groups["suffix"].ToString();

				byte[] buffer = Encoding.UTF8.GetBytes(prefixText);
				int copied = Math.Min(buffer.Length, bufferSize - 1);
				Marshal.Copy(buffer, 0, prefix, copied);
				// Terminates the prefix right after the copied bytes. Copying at most bufferSize -
				// 1 bytes leaves room for this zero, so a prefix longer than the native buffer is
				// cut off rather than overrunning it; the cut can fall inside a multi-byte UTF-8
				// character.
				Marshal.WriteByte(new IntPtr(prefix.ToInt64() + copied), 0);

				buffer = Encoding.UTF8.GetBytes(suffixText);
				copied = Math.Min(buffer.Length, bufferSize - 1);
				Marshal.Copy(buffer, 0, suffix, copied);
				Marshal.WriteByte(new IntPtr(suffix.ToInt64() + copied), 0);

				return 1;
			}

			// On no match, the whole code goes out as the prefix and the suffix buffer is not
			// written.
			byte[] whole = Encoding.UTF8.GetBytes(text);
			int length = Math.Min(whole.Length, bufferSize - 1);
			Marshal.Copy(whole, 0, prefix, length);
			Marshal.WriteByte(new IntPtr(prefix.ToInt64() + length), 0);

			return 1;
		} else {
			Marshal.WriteByte(prefix, 0);
			Marshal.WriteByte(suffix, 0);
			return 0;
		}
	}

	internal delegate int NativeLookupDelegate(int file_no,
			int country, IntPtr postcode, IntPtr prefix, IntPtr suffix,
			int buffsize);


	private List<SimpleRepository> GetSimpleRepositories(Repository repository) {
		if(repository is SimpleRepository) {
			return new List<SimpleRepository>(new SimpleRepository[] { repository as SimpleRepository });
		}
		else if(repository is MultiRepository) {
			List<SimpleRepository> result = new List<SimpleRepository>();

			foreach(Repository child in repository as MultiRepository) {
				result.AddRange(GetSimpleRepositories(child));
			}

			return result;
		} else {
			throw new InvalidOperationException("Cannot use this with a non-local repository");
		}
	}

	public PostcodeLookup(Zennetia.SyraLor.Country country) {
		List<SimpleRepository> repositories = GetSimpleRepositories(Repository.CurrentThreadRepository);
		repositories = repositories.FindAll(delegate(SimpleRepository repository) { return ArrayUtils.Exists(repository.Countries, delegate(Zennetia.SyraLor.Country candidate) { return candidate == country; }); });

		if(repositories.Count == 0) {
			throw new InvalidOperationException(country + " is not loaded!");
		}

		int[] ids = repositories.ConvertAll<int>(delegate(SimpleRepository repository) { return (int)repository.Id; }).ToArray();

		Initialize(ids, country);
	}


	public PostcodeLookup(int repositoryId, Zennetia.SyraLor.Country country) {
		Initialize(new int[] { repositoryId }, country);
	}


	private void Initialize(int[] repositoryIds, Zennetia.SyraLor.Country country) {
		handles = new IntPtr[repositoryIds.Length];

		for(int i = 0; i < repositoryIds.Length; i++) {
			handles[i] = NativeBindings.OpenPostcodeIndex(repositoryIds[i], (int)country);
		}

		// Only the first repository's split and validation patterns are used, though handles are
		// opened for every repository.
		SimpleRepository repository = SimpleRepository.FromId((uint)repositoryIds[0]);

		prefixSuffixRegex = repository.GetPostcodeSplitRegex(country);
		validationRegexes = repository.GetPostcodeValidationRegexes(country);
	}

	/// <summary>
	/// Gets a value indicating whether validation of postcodes is supported.
	/// </summary>
	public bool HasPrefixPatterns { get { return ( validationRegexes.Length > 0 ); } }

	/// <summary>
	/// Gets a value indicating whether input is a valid postcode
	/// </summary>
	public bool IsKnownPostcode(string postcode) {
		// Without validation patterns, a code counts as known only if its prefix finds entries in
		// the index.
		return ( HasPrefixPatterns == false ? HasLookupResults(postcode) : ArrayUtils.Any(validationRegexes, delegate(Regex regex) { return regex.Match(postcode).Success; }) );
	}

	/// <summary>
	/// Gets the first matching postcode, and the prefix in that postcode, from a string.
	/// </summary>
	public bool TryGetPrefix(string postcode, out string prefix) {
		prefix = postcode;

		// An index hit wins, and the prefix is then the whole input, not a split part.
		if(HasLookupResults(postcode)) {
			return true;
		}

		if(HasPrefixPatterns) {
			foreach(Regex regex in validationRegexes) {
				Match match = regex.Match(postcode);
				if(match.Success) {
					// A pattern that matches without capturing a prefix ends the search, so later
					// patterns are not tried.
					if(match.Groups["prefix"].Success == false) {
						break;
					}
					prefix = match.Groups["prefix"].ToString();
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Gets a value indicating whether the prefix of a string yields any lookup results
	/// </summary>
	/// <param name="text">The string to check</param>
	public bool HasLookupResults(string text) {
		string suffix, prefix;
		SplitPostcode(text, out prefix, out suffix);

		// An empty prefix, which comes from a failed split or null text, is never sent to the
		// index.
		if(string.IsNullOrEmpty(prefix))
			return false;

		int[] ids;
		LookupIds(prefix, out ids);
		return ids.Length > 0;
	}

	/// <summary>
	/// Splits a string into a prefix and a suffix
	/// </summary>
	public bool SplitPostcode(string text, out string prefix, out string suffix) {
		if(prefixSuffixRegex == null) {
			prefix = text;
			suffix = string.Empty;
			return false;
		}

		if(text != null) {
			Match match = prefixSuffixRegex.Match(text);

			if(match.Success) {
				prefix = match.Groups["prefix"].ToString();
				suffix = match.Groups["suffix"].ToString();
				return true;
			}
		}

		// Both parts are empty when the text is null or fails the pattern, but the whole text is
		// the prefix when the country has no split pattern.
		prefix = string.Empty;
		suffix = string.Empty;
		return false;
	}


	/// <summary>
	/// Tries to interpret a string as a postcode and looks up possible values from it
	/// </summary>
	public void FindIds(string text, out int[] ids, Zennetia.SyraLor.Country country) {
		string prefix, suffix;
		SplitPostcode(text, out prefix, out suffix);

		List<int> result = new List<int>();

		if(country == Zennetia.SyraLor.Country.UK) {
			Regex trailingDigits = new Regex(@"[0-9]{2}$");
			// For UK codes ending in two digits with a suffix present, a space goes before the
			// last digit first; "AB12" becomes "AB1 2". Any ids found are returned at once;
			// otherwise the plain prefix is looked up.
			if(trailingDigits.Match(prefix).Success && string.IsNullOrEmpty(suffix) == false) {
				string spaced = prefix.Substring(0, prefix.Length - 1) + " " +
					prefix.Substring(prefix.Length - 1);

				int[] spacedIds;

				LookupIds(spaced, out spacedIds);

				if(spacedIds.Length != 0) {
					ids = spacedIds;
					return;
				}

				result.AddRange(spacedIds);
			}
		}

		int[] prefixIds;

		LookupIds(prefix, out prefixIds);
		result.AddRange(prefixIds);

		ids = result.ToArray();
	}


	/// <summary>
	/// Gets a list of valid postcodes given a prefix (postcode with any suffix removed).
	/// </summary>
	/// <param name="prefix">The prefix to look up.</param>
	/// <param name="ids">The valid post numbers.</param>
	public unsafe void LookupIds(string prefix, out int[] ids) {
		int[] buffer = new int[128];

		// count goes in as the buffer's capacity and comes back as the number of ids written. It
		// is reset to the capacity before each handle; the loop stops at the first handle that
		// returns any ids.
		uint count = (uint)buffer.Length;
		IntPtr nativePrefix = StringUtil.ToNativeUtf8(prefix);
		try {
			fixed (int* pointer = &buffer[0]) {
				foreach(IntPtr handle in handles) {
					count = (uint)buffer.Length;
					NativeBindings.LookupPostcodeIds(handle, nativePrefix, (IntPtr)pointer, ref count);
					if(count > 0) {
						break;
					}
				}
			}

			// At most 128 ids are returned, the size of the buffer.
			ids = new int[count];
			Array.Copy(buffer, ids, (int)count);
		}
		finally {
			NativeMemory.FreeGlobal(nativePrefix);
		}
	}

	public static string LookupField(uint repositoryId, Zennetia.SyraLor.Country country, string prefix, string fieldName, string[] fields) {
		string result = InvokeLookup(prefix, fields, delegate(IntPtr nativePrefix, IntPtr[] nativeFields) {
			IntPtr nativeFieldName = StringUtil.ToNativeUtf8(fieldName);
			try {
				byte[] buffer = new byte[8];

				uint found = 0;
				unsafe {
					fixed(byte* pointer = &buffer[0]) {
						found = NativeBindings.QueryPostcodeField(nativePrefix, nativeFieldName, nativeFields, nativeFields.Length, repositoryId, (int)country, (IntPtr)pointer, 8);
					}
				}

				// null means the field was not found, and empty means it was found but blank. The
				// result holds at most 8 ASCII bytes, with trailing zeros trimmed.
				return found == 0 ? null : ( buffer[0] == 0 ? string.Empty : Encoding.ASCII.GetString(buffer, 0, buffer.Length).TrimEnd(new char[] { '\0' }) );
			}
			finally {
				NativeMemory.FreeGlobal(nativeFieldName);
			}
		});

		// With an empty field name and nothing found, the prefix itself is returned.
		return string.IsNullOrEmpty(result) && fieldName.Length == 0 ? prefix : result;
	}

	public static string LookupFieldAt(uint repositoryId, Zennetia.SyraLor.Country country, string prefix, int index, string[] fields) {
		return InvokeLookup(prefix, fields, delegate(IntPtr nativePrefix, IntPtr[] nativeFields) {
			byte[] buffer = new byte[8];

			unsafe {
				fixed(byte* pointer = &buffer[0]) {
					NativeBindings.QueryPostcodeFieldAt(nativePrefix, index, nativeFields, nativeFields.Length, repositoryId, (int)country, (IntPtr)pointer, 8);
				}
			}

			return buffer[0] == 0 ? string.Empty : Encoding.ASCII.GetString(buffer, 0, buffer.Length).TrimEnd(new char[] { '\0' });
		});
	}

	public static string InvokeLookup(string prefix, string[] fields, Func<IntPtr, IntPtr[], string> query) {
		IntPtr[] nativeFields = new IntPtr[fields.Length];
		for(int i = 0; i < nativeFields.Length; i++) {
			nativeFields[i] = StringUtil.ToNativeUtf8(fields[i]);
		}

		// The field strings are converted before the try block. If this conversion throws, they
		// are not freed.
		IntPtr nativePrefix = StringUtil.ToNativeUtf8(prefix);
		try {
			string result = query(nativePrefix, nativeFields);
			// A null from the query becomes empty. Otherwise the prefix is put in front of the
			// value, so an empty value yields just the prefix.
			return result == null ? string.Empty : prefix + result;
		} finally {
			NativeMemory.FreeGlobal(nativePrefix);
			for(int i = 0; i < nativeFields.Length; i++) {
				NativeMemory.FreeGlobal(nativeFields[i]);
			}
		}
	}

	/// <summary>
	/// Gets a coordinate from a string.
	/// </summary>
	public Zennetia.SyraLor.LatLon GetLatLon(string text) {
		Zennetia.SyraLor.LatLon location = Zennetia.SyraLor.LatLon.Empty;
		IntPtr nativeText = StringUtil.ToNativeUtf8(text);
		try {
			foreach(IntPtr handle in handles) {
				NativeBindings.LookupPostcodeLatLon(handle, nativeText, ref location);
				// Stops at the first handle that gives a coordinate other than Empty; Empty is
				// returned when no handle knows the text.
				if(location != Zennetia.SyraLor.LatLon.Empty) {
					break;
				}
			}
		}
		finally {
			NativeMemory.FreeGlobal(nativeText);
		}
		return location;
	}

	/// <summary>
	/// Handles are set to zero after closing so that each is closed only once through this path.
	/// </summary>
	private void Dispose(bool disposing) {
		if(handles == null) {
			return;
		}
		for(int i = 0; i < handles.Length; i++) {
			NativeBindings.ClosePostcodeIndex(handles[i]);
			handles[i] = IntPtr.Zero;
		}
	}

	~PostcodeLookup() {
		Dispose(false);
	}

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
