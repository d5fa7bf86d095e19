/*
 * Holds one head entry, built from explicit values, from a server AMF object with head_id,
 * overdue_stamp and catalog, or from a JSON row with id and catalog. Desc looks the text up in the
 * head description table by Head_id.
 */
using AMF;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class HeadDetail
    {
        public int Head_id { get; set; }
        public int Have;
        public int Overdue_stamp { get; set; }
        public int Catalog { get; set; }
        public string GetDesc()
        {
            return Desc;
        }
        public string Desc
        {
            get
            {
                return LocaleManager.GetStringById(LocaleManager.HEAD_DESC, null, Head_id.ToString());
            }
        }
        public HeadDetail(int id, int catalog, int overdue_stamp)
        {
            Head_id = id;
            Catalog = catalog;
            Overdue_stamp = overdue_stamp;

        }

        /// <summary>
        /// All three keys are required and parsed from their text form.
        /// </summary>
        public HeadDetail(AMFObject obj)
        {
            Head_id = int.Parse(obj["head_id"].ToString());
            Overdue_stamp = int.Parse(obj["overdue_stamp"].ToString());
            Catalog = int.Parse(obj["catalog"].ToString());
        }

        public HeadDetail(JObject obj)
        {
            Head_id = obj.Value<int>("id");
            Catalog = obj.Value<int>("catalog");
            // JSON rows carry no overdue stamp, so it is set to 0.
            Overdue_stamp = 0;
            
        }
    }
}
