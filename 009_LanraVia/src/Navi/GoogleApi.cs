using Newtonsoft.Json.Linq;
using LanraVia.Db;

namespace LanraVia.Navi
{
	/// <summary>
	/// Google API key
	/// </summary>
	public class GoogleApi
	{
		/// <summary>
		/// Text placeholder; a real key must be set for Google requests.
		/// </summary>
		public const string KEY = "YOUR_GOOGLE_API_KEY";



	}
}
