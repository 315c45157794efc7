/*
 * Checks a proposed name and returns whether it is acceptable, plus a message for the user. Empty
 * names and names longer than MaxNameLength fail first. The name is then scanned against the
 * platform's invalid file-name and path characters plus InvalidNameChars, and every offending
 * character is listed in the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Support
{
    internal class NameValidator
    {
        public static char[] InvalidNameChars = new[] {'.', '*', ' ', '#', ',', '&', ';', '`'};
        public static int MaxNameLength = 50;

        public static bool TryValidateName(string name, out string message)
        {
			if (string.IsNullOrEmpty(name))
			{
			    message = "Please provide a name.";
				return false;
			}

            // A name of exactly MaxNameLength characters passes; only longer ones fail.
            if (name.Length > MaxNameLength)
            {
                message = string.Format("Name must be less than {0} characters.", MaxNameLength);
                return false;
            }

			var sb = new StringBuilder("Name cannot contain: ");
            
            bool valid = true;
            bool space = false;
            
            List<char> alreadyCheckedChars = new List<char>();
            List<char> charsToCheck = new List<char>();

            ArrayList invalidPathAndFileNameChars = new ArrayList(Path.GetInvalidFileNameChars() ); 
                        invalidPathAndFileNameChars.AddRange(Path.GetInvalidPathChars());
                        invalidPathAndFileNameChars.AddRange(InvalidNameChars);

            // The three sources overlap, so duplicates are dropped here and no character is listed
            // twice.
            foreach ( char ch in invalidPathAndFileNameChars )
            {
                if (!charsToCheck.Contains(ch)) charsToCheck.Add(ch);
            }

			foreach (var c in charsToCheck)
			{
				if (name.Contains(""+ c))
				{
                    if (!alreadyCheckedChars.Contains(c))
                    {
		                // A space would be invisible in the list, so it is flagged and named once
		                // as a word at the end; for "a b.c" the message is "Name cannot contain: .
		                // spaces".
		                if (c != ' ') 
                            sb.Append(string.Format("{0} ", c));
		                else 
                            space = true;
		                
                        alreadyCheckedChars.Add(c);
                    }
					valid = false;
				}
			}

			if (space)
			{
                sb.Append(" spaces");
			}

			if (!valid)
			{
				message = sb.ToString();
			}
			else
			{
				message = "Valid name";
			}

			return valid;
        }
    }
}
