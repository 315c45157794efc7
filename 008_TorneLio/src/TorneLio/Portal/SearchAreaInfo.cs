/*
 * Carries a search request and its outcome between a portal and its caller. SearchJob holds the
 * inputs, the built URL and the result callback. SearchResults holds an error, an address or a
 * list of marks.
 */
using System;
using TorneLio.Geo;
using TorneLio.Db;

namespace TorneLio.Portal
{
    public class SearchJob
    {
        public string Phrase;
        public string Key;
        public Coordinate Center;
        public double Radius_meter;
        public Action<SearchResults> ProcessResults;

        /// <summary>
        /// Url is internal, so the portal classes in this assembly can store the built query URL
        /// without exposing it to outside callers.
        /// </summary>
        internal string Url;
    }

    public class SearchResults
    {
        public string ErrorMessage;
        public Address Address;
        public System.Collections.Generic.List<IMark> Marks;
        public SearchResults() { this.ErrorMessage = null; this.Address = null; this.Marks = new System.Collections.Generic.List<IMark>(); }
        /// <summary>
        /// Ok requires no error text and at least one mark or a non-null address, so a freshly
        /// constructed instance is not ok.
        /// </summary>
        public bool Ok { get { return string.IsNullOrEmpty(ErrorMessage) && (Marks.Count > 0 || Address != null); } }
    }


}
