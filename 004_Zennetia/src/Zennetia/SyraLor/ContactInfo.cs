/*
 * Stores contact details and display flags in the members of one DirectionOptions value rather
 * than in fields of its own, with each property reading and writing one member: Company in
 * Language, Email in Postcode, Phone in Region, Url in Country, Product in Avoid, ShowWindow in
 * UseTolls, and the three Include flags in AvoidFerries, AvoidHighways and UseTraffic.
 */
using Support;



namespace Zennetia.SyraLor
{
	public class ContactInfo
	{
		internal DirectionOptions state = default(DirectionOptions);

		/// <summary>
		/// Unset text defaults to N/A, company and product to null, and every flag to true.
		/// </summary>
		public ContactInfo() 
		{
			this.state.Language = null;
			this.state.Postcode = "N/A";
			this.state.Region = "N/A";
			this.state.Country = "N/A";
			this.state.UseTolls = true;
			this.state.UseTraffic = true;
			this.state.AvoidHighways = true;
			this.state.AvoidFerries = true;
			this.state.Avoid = null;
		}

		/// <summary>
		/// Note the order: url lands in Country and phone in Region, matching the Url and Phone
		/// properties.
		/// </summary>
		public ContactInfo(string company, string email, string url, string phone, bool showWindow)
		{
			this.state.Language = company;
			this.state.Postcode = email;
			this.state.Region = phone;
			this.state.Country = url;
			this.state.UseTolls = showWindow;
			this.state.UseTraffic = true;
			this.state.AvoidHighways = true;
			this.state.AvoidFerries = true;
			this.state.Avoid = null;
		}
        /// <summary>
        /// The shorter overloads pass null for the omitted url or phone and true for showWindow.
        /// </summary>
        public ContactInfo(string company, string email, string url, string phone)
            : this(company, email, url, phone, true) { }

        public ContactInfo(string company, string email, string url)
            : this(company, email, url, null, true) { }

        public ContactInfo(string company, string email)
            : this(company, email, null, null, true) { }

		public string Email
		{
			get { return this.state.Postcode; }
			set { state.Postcode = value; }
		}

		public string Url
		{
			get { return this.state.Country; }
			set { state.Country = value; }
		}

		public string Company
		{
			get { return this.state.Language; }
			set { this.state.Language = value; }
		}

		public string Phone
		{
			get { return this.state.Region; }
			set { this.state.Region = value; }
		}

		public string Product
		{
			get { return state.Avoid; }
			set { state.Avoid = value; }
		}

		public bool ShowWindow
		{
			get { return state.UseTolls; }
			set { state.UseTolls = value; }
		}

		public bool IncludeDetails
		{
			get { return state.AvoidFerries; }
			set { state.AvoidFerries = value; }
		}

		public bool IncludeAssemblies
		{
			get { return state.AvoidHighways; }
			set { state.AvoidHighways = value; }
		}

		public bool IncludeSystemInfo
		{
			get { return state.UseTraffic; }
			set { state.UseTraffic = value; }
		}
	}
}
