/*
 * Turns a search centre into a postal address from an online service's XML reverse-lookup reply.
 * Search builds the query URL and stores its escaped form on the job. It also prepares a callback
 * that either hands the reply to Parse or reports the download error. Parse fills one Address from
 * the reply and always ends by passing one SearchResults to the job's ProcessResults.
 */
using System;
using TorneLio.Db;
using TorneLio.Geo;
using static TorneLio.HelperWeb;
using System.Xml.Linq;

namespace TorneLio.Portal
{
    public class NominatimGC : IOnlinePortal
    {
        private const string UrlApi = "http://nominatim.openstreetmap.org/";
        string IOnlinePortal.Message {get;set;}
        public int MaxResults { get; set; }

        private void FillCategoryList(object cmbactivity, object value)
        {


        }
        void IOnlinePortal.Search(SearchJob thissearch)
        {
            string range = "reverse?format=xml&lat={0}&lon={1}&addressdetails=1";
            // The query asks for XML with address details for the centre's latitude and longitude.
            // The escaped URL kept on the job is also appended to error messages in Parse.
            string url = UrlApi + string.Format(range, Units.FormatDouble5US(thissearch.Center.Latitude),Units.FormatDouble5US(thissearch.Center.Longitude) );
            thissearch.Url = Uri.EscapeUriString(url);

                Action<DownloadResult> callbackFromCross = delegate(DownloadResult response)
                    {
                        // A failed download produces a SearchResults carrying only the error
                        // message, with Address left null.
                        if (response.IsOk)
                            Parse(response.ResultAsXml, thissearch);
                        else
                            thissearch.ProcessResults.Invoke(new SearchResults { ErrorMessage = response.ErrorMessage });
                    };
        }      

        private void Parse(XElement allData, SearchJob thissearch)
        {
            SearchResults sr = new SearchResults(); 
            sr.Address = new Address();
            // Only three top-level children are read: error, result and addressparts. An error
            // element suppresses reading the other two.
            XElement xe_error= allData.Element("error");
            XElement xe_result= allData.Element("result");
            XElement xe_part= allData.Element("addressparts");
            if (xe_error!=null) 
            { 
                 sr.ErrorMessage = xe_error.Value + "\n" + thissearch.Url; 
            }
            else
            {   
            if (xe_result != null)
            {
               try 
               {
                // The ref attribute is optional. If lat or lon is missing, the exception is
                // swallowed, Short and Long stay set and later fields are skipped. A value that
                // does not parse leaves 0.
                if (xe_result.Attribute("ref") != null) sr.Address.Short = xe_result.Attribute("ref").Value; 
                sr.Address.Long = xe_result.Value;
                 double.TryParse(xe_result.Attribute("lat").Value, out sr.Address.Lat);
                 double.TryParse(xe_result.Attribute("lon").Value, out sr.Address.Lon);
               }
               catch (Exception) { }
             }
            if (xe_part != null)
            {
                // When address parts exist, Long is rebuilt from them and the result text is
                // discarded. Parts are joined with ", ", a value already contained as a substring
                // is skipped, and country_code is never added. For example, road "Main St", city
                // "Springfield" and country "X" give "Main St, Springfield, X".
                sr.Address.Long = "";
                foreach (XElement e in xe_part.Elements())
                {
                    try
                    {
                        // Short takes the first part's value, but only while it is still an empty
                        // string.
                        if (sr.Address.Short == "") sr.Address.Short = e.Value;
                        if (!sr.Address.Long.Contains(e.Value) && e.Name != "country_code") sr.Address.Long += (sr.Address.Long == "" ? "" : ", ") + e.Value;
                        // e.Name is an XName, and the string converts to a name without a
                        // namespace. So only unqualified part elements match these checks.
                        if (e.Name == "road") sr.Address.Road = e.Value;
                        if (e.Name == "residential") sr.Address.Residential = e.Value;
                        if (e.Name == "suburb") sr.Address.Suburb = e.Value;
                        if (e.Name == "city") sr.Address.City = e.Value;
                        if (e.Name == "state") sr.Address.Region = e.Value;
                        if (e.Name == "postcode") sr.Address.Postcode = e.Value;
                        if (e.Name == "country") sr.Address.Country = e.Value;
                        if (e.Name == "country_code") sr.Address.CountryCode = e.Value;
                    } catch (Exception) { }
                }
            }}
            // This is reached in every branch, so each parsed reply yields exactly one result,
            // possibly with an empty Address.
            thissearch.ProcessResults.Invoke(sr);
        }

    }
}
