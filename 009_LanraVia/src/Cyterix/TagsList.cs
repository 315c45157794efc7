/*
 * Parses comma-separated "key=value" tag strings into parallel key and value arrays, used for
 * lookups and for building popup HTML. Also holds StyleTags rows with an id, count, zoom range and
 * tag string. TagsList keeps K and V index-aligned and Count equal to their length. The Get
 * methods scan linearly and return the value of the first matching key.
 */
using System;
using System.Collections.Generic;

using LanraVia.Db;
using static LanraVia.Packages.QuadeRel;

namespace LanraVia.Cyterix
{
    public class TagsList
    {
        public int      Count            { get; private set; }
        public string   AllKeyValues     { get; set; }
        public string[] K                { get; set; }
        public string[] V                { get; set; }

        public TagsList(string all_kvs)
        {
            AllKeyValues = all_kvs;
            var ks = new List<string>();
            var vs = new List<string>();
            foreach (var s in all_kvs.Split(','))
            {
                if (!string.IsNullOrEmpty(s))
                {
                    // Splits on the first '=' only, so values may contain '=', and items without a
                    // key or value are dropped. Example: "highway=primary, name=A=B,foo" gives K
                    // {highway, name} and V {primary, A=B}.
                    var kv = s.Trim().Split(new[] { '=' }, 2);
                    if (kv.Length == 2)
                        if (!string.IsNullOrEmpty(kv[0]) && !string.IsNullOrEmpty(kv[1]))
                        {
                            ks.Add(kv[0]);
                            vs.Add(kv[1]);
                        }
                }
            }

            Count = ks.Count;
            K = ks.ToArray();
            V = vs.ToArray();
        }

        public string GetValueString(string k)
        {
            for (int i = 0; i < Count; i++)
                if (K[i] == k)
                    return V[i];
            // A missing key gives an empty string, not null.
            return string.Empty;
        }

        public int GetValueInt(string k)
        {
            int v = 0;
            for (int i = 0; i < Count; i++)
                if (K[i] == k)
                {
                    // A missing key or a non-integer value yields 0, since TryParse writes 0 on
                    // failure.
                    int.TryParse(V[i], out v);
                    break;
                }
            return v;
        }

        public float GetValueFloat(string k)
        {
            float v = 0;
            for (int i = 0; i < Count; i++)
                if (K[i] == k)
                {
                    // Parsed with the current culture, and failure or absence yields 0.
                    float.TryParse(V[i], out v);
                    break;
                }
            return v;
        }

        public string ToInfo(string info_header)
        {
            var items = new List<string>();
            var justtags = "";

            HelperX.ReplaceLinkHtml(ref info_header, "website=");
            HelperX.ReplaceLinkHtml(ref info_header, "email=");
            // Values that HelperX.HtmlLink turns into a link go to items, and the rest are
            // collected as newline-separated key=value text.
            for (int i = 0; i < Count; i++)
            {
                var  html    = HelperX.HtmlLink(V[i], K[i] + "=" + V[i], false);
                if (html != null)
                    items.Add(html);
                else
                    HelperX.AddToString(ref justtags, Environment.NewLine, K[i] + "=" + V[i]);
            }

            if (!string.IsNullOrEmpty(info_header))
                items.Insert(0, HelperX.HtmlLink(info_header, null, false));
            // Without any link item, the plain newline text is returned. Otherwise it is wrapped
            // in html with newlines turned into <br>, followed by each item, header first, after a
            // <p>.
            if (items.Count > 0)
                justtags = $"<html>{justtags.Replace(Environment.NewLine, "<br>")}<p>{string.Join("<p>", items.ToArray())}</html>";
            
            return justtags;
        }
    }

    public class StyleTags
    {
        public int    Id        { get; set; }
        public int    Count     { get; set; }
        public float  Z0        { get; set; }
        public float  Z1        { get; set; }
        public string Tags      { get; set; }

         
        /// <summary>
        /// Case-insensitive substring search with the current culture, true if any key occurs
        /// anywhere in Tags, so "way" also matches "highway".
        /// </summary>
        public bool Contains(params string[] keys)
        {
            foreach (var s in keys)
                if (Tags.IndexOf(s, 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return true;
            return false;
        }

        public string GetValue(string key)
        {
            // Splits on spaces and needs exactly one '=' per item, so a value containing '=' is
            // not found. A missing key returns an empty string.
            foreach (var kv in Tags.Split(' '))
            {
                var parts = kv.Split('=');
                if (parts.Length == 2 && parts[0] == key)
                    return parts[1];
            }
            return string.Empty;
        }


        public override string ToString()
        {
            return $"{Id.ToString()} \t{Count.ToString()} \t{Z0.ToString()} \t{Z1.ToString()} \t{Tags}";
        }

        public string ToStringShort()
        {
            return Id.ToString() + ", " + Tags;
        }
    }
}
