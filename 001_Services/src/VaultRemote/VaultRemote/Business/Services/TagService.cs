/*
 * Pulls colon-delimited tags such as :web: out of keyword strings and wraps them as ConnectionTag
 * objects. ExtractKeywords turns one string into tags. ExtractKeywordCollection merges the tags of
 * several connections with those of one string, and flags the ones the string itself holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using App;

namespace App
{
    public static class KeywordExtractor
	{
        public static ConnectionTag[] ExtractKeywords(string str)
        {
            // The lazy pattern stops at the first closing colon and the scan resumes after it, so
            // ':a:b:c:' yields 'a' and 'c' but not 'b', and '::' yields an empty tag.
            var regex = Regex.Matches(str, @":(.*?):").Cast<Match>().Select(m => m.Value.Replace(":", string.Empty)).ToArray();
            var result = new List<ConnectionTag>();
            foreach (var s in regex)
            {
                result.Add(new ConnectionTag(s, true));
            }
            return result.ToArray();
	    }

        public static ItemList<ConnectionTag> ExtractKeywordCollection(string str, Connection[] connections)
        {
            var regex = Regex.Matches(str, @":(.*?):").Cast<Match>().Select(m => m.Value.Replace(":", string.Empty)).ToArray();
            var allTags = new List<string>();
            var result = new ItemList<ConnectionTag>();

            foreach (var connection in connections)
            {
                if (connection != null)
                {
                    foreach (var s in Regex.Matches(connection.MetaInformation.Keywords, @":(.*?):").Cast<Match>()
                        .Select(m => m.Value.Replace(":", string.Empty)).ToArray())
                    {
                        // Duplicates are dropped ignoring case, so the first spelling seen is
                        // kept, and connection tags come before any new tags from str.
                        if (!allTags.Contains(s, System.StringComparer.InvariantCultureIgnoreCase))
                        {
                            allTags.Add(s);
                        }
                    }
                }
            }

            foreach (var s in regex)
            {
                if (!allTags.Contains(s, System.StringComparer.InvariantCultureIgnoreCase))
                {
                    allTags.Add(s);
                }
            }


            foreach (var tag in allTags)
            {
                // The flag is true only for tags that str itself contains, compared ignoring case.
                result.Add(new ConnectionTag(tag, regex.Contains(tag, System.StringComparer.InvariantCultureIgnoreCase)));
            }

            return result;
        }
    }
}
