/*
 * Two string helpers: a regular-expression check for a scheme-and-path form, and a parser that
 * splits the text after '?' into a Hashtable of key/value pairs.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections;

public class Url : MonoBehaviour {
    public static bool isValidUrl(string url)
    {
        string pattern = "^([a-zA-Z])+\\://([a-zA-Z0-9\\-\\._\\?\\,\\'/\\\\\\+&amp ;%\\$@\\=~])*[^\\.\\,\\)\\(\\s]$";
        Regex re = new Regex(pattern, RegexOptions.IgnoreCase);
        // A match needs letters, then "://", then characters from the class, ending in a character
        // that is not a period, comma, parenthesis or whitespace; case is ignored.
        return re.IsMatch(url);
    }
    public static Hashtable getQueryString(string url)
    {
        // Without a '?', IndexOf returns -1 and Substring(0) keeps the whole string, so "a=1&b=2"
        // parses as a query too.
        int indexStart = url.IndexOf('?');
        string queryParam = url.Substring(indexStart+1);
        string[] group = queryParam.Split('&');
        Hashtable result = null;
        if (group.Length > 0) {
            result = new Hashtable();
            for (int i = 0; i < group.Length; i++) {
                string[] kv = group[i].Split('=');
                // Parts without exactly one '=', such as "x" or "a=b=c", are skipped; a repeated
                // key makes Hashtable.Add throw.
                if (kv.Length == 2) {
                    result.Add(kv[0], kv[1]);
                }
            }
        }

        return result;
    }
}
