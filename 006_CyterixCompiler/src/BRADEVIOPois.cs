/*
 * Plain record for one point of interest from the import source; ImportBRADEVIOPois reads its
 * fields to build a Poi and to choose its style.
 */
namespace CyterixCompiler
{
    public class BRADEVIOPois
    {
        public string name { get; set; }
        public string spat_id { get; set; }
        public string type { get; set; }
        public string category { get; set; }
        public string subcat { get; set; }
        /// <summary>
        /// CreatePoi uses x_coord as the longitude and y_coord as the latitude.
        /// </summary>
        public float x_coord { get; set; }
        public float y_coord { get; set; }
        public string descript { get; set; }
        public string address { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string website { get; set; }
        public string pic_url { get; set; }
    }
}
