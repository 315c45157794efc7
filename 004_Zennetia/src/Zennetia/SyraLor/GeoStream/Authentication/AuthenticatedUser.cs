/*
 * Wraps one signed-in user: name, password, a numeric serial exposed as UserId, and an XML
 * user-info node. That XML drives two things: the account date window checked by AccountExpired,
 * and which data sets the user may select through RepositoryRegistry. Every data set method waits
 * for RepositoryRegistry to finish loading before it reads from it. Allowed names come from the
 * Ref attributes of AllowedDataSets/DataSet elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Support;
using Zennetia.SyraLor.GeoStream.Server;

namespace Zennetia.SyraLor.GeoStream.Authentication
{
	public class AuthenticatedUser
	{ 
		private string mUsername;
		private string mPassword;
		private ulong m_Serial;
		private XmlNode m_UserInfo;

		internal AuthenticatedUser(string username, string password, ulong serial, XmlNode UserInfo)
		{
			mUsername  = username;
			mPassword  = password;
			m_Serial   = serial;
			m_UserInfo = UserInfo;
		}


		public string Password
		{
			get
			{
				return mPassword;
			}
		}
		public XmlNode UserInfo
		{
			get
			{
				return m_UserInfo;
			}
			set
			{
				m_UserInfo = value;
			}
		}
		public string Username
		{
			get
			{
				return mUsername;
			}
		}

		internal ulong UserId
		{
			get
			{
				return m_Serial;
			}
		}

		// The name the custom data layers use.
		internal ulong UserID { get { return UserId; } }

		public void GeoCodeDone(Country c)
		{
		}

		public void ReverseGeoCodeDone(Country c)
		{
		}

		/// <summary>
		/// The account counts as expired only if allowedDates/start is later than local now, or
		/// allowedDates/end is earlier. No user info, no allowedDates node, or a date that won't
		/// parse gives false. An unparseable start returns false before end is even checked.
		/// </summary>
		public bool AccountExpired()
		{
            if (UserInfo == null)
                return false;
            XmlNode node = UserInfo.SelectSingleNode("allowedDates");
            if (node == null)
                return false;
            DateTime now = DateTime.Now;
            XmlNode startNode = node.SelectSingleNode("start");
            XmlNode endNode = node.SelectSingleNode("end");
            
            if (startNode != null)
            {
                DateTime startDate;
                if (!DateTime.TryParse(startNode.InnerText, out startDate))
                    return false;
                if (now.CompareTo(startDate) < 0)
                    return true;
            }
            if (endNode != null)
            {
                DateTime endDate;
                if (!DateTime.TryParse(endNode.InnerText, out endDate))
                    return false;
                if (now.CompareTo(endDate) > 0)
                    return true;
            }
            return false;
		}

		public void MapDone(Country c)
		{
		}

		public bool CanRoute()
		{
            return true;
		}

		public void RouteDone()
		{
		}

		public bool CanDataQuery()
		{
            return true;
		}

		public void DataQueryDone()
		{
		}

        /// <summary>
        /// Looks up the lower-cased Ref names from the user info in the registry.
        /// </summary>
        internal DataSet[] GetAllowedDataSets()
        {
            RepositoryRegistry.WaitForLoad();
            string[] allowedDataSets = GetDataSetNames();
            return RepositoryRegistry.GetDataSets(allowedDataSets);
        }

        /// <summary>
        /// Names are lower-cased so SetAllowedDataSets can match requests without regard to case.
        /// Without user info the result is an empty array.
        /// </summary>
        private string[] GetDataSetNames()
        {
            RepositoryRegistry.WaitForLoad();

            if (UserInfo == null)
                return new string[0];

            List<string> dataSetRefs = new List<string>();
            foreach (XmlElement node in UserInfo.SelectNodes("AllowedDataSets/DataSet"))
                dataSetRefs.Add(node.GetAttribute("Ref").ToLower());
            return dataSetRefs.ToArray();
        }
        
        /// <summary>
        /// The first DataSet element whose Default attribute equals "true" in any letter case wins.
        /// Otherwise the registry's own default is used.
        /// </summary>
        internal DataSet GetDefaultDataSet()
        {
            RepositoryRegistry.WaitForLoad();
            if (UserInfo != null)
            {
                foreach (XmlElement node in UserInfo.SelectNodes("AllowedDataSets/DataSet"))
                    if (node.GetAttribute("Default").ToLower() == "true")
                        return RepositoryRegistry.GetDataSet(node.GetAttribute("Ref"));
            }
            return RepositoryRegistry.Default;
        }

        /// <summary>
        /// Keeps only requested names that the user info permits, compared case-insensitively with
        /// nulls dropped, then makes them the current repositories. Example: request
        /// {"Europe","Asia"} with allowed {"europe"} passes just "Europe" to GetDataSets.
        /// </summary>
        internal void SetAllowedDataSets(string[] names)
        {
            RepositoryRegistry.WaitForLoad();
            DataSet[] allowedSets = null;
            if (names != null && names.Length > 0)
            {
                string[] allowedDataSets = GetDataSetNames();
                names = Array.FindAll(
                    names, delegate(string s) {
                               return s != null && Array.IndexOf(allowedDataSets, s.ToLower()) != -1;
                           }
                );
                allowedSets = RepositoryRegistry.GetDataSets(names);
            }
            // Covers null or empty input, every name filtered out, or the registry finding none;
            // the user then gets their single default set.
            if (allowedSets == null || allowedSets.Length == 0)
                allowedSets = new DataSet[] { GetDefaultDataSet() };
            RepositoryRegistry.SetCurrentRepositories(allowedSets);            
        }
	}
}
