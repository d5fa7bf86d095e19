/*
 * Holds one frame entry read from a JSON object. Desc fetches the text from the frame description
 * table by Frame_id each time it is read.
 */
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class FrameDetail
    {
        public int Frame_id { get; set; }
        public int Have;
        public int Catalog { get; set; }
        public string Icon;
        public string Condition;
        public string GetDesc()
        {
            return Desc;
        }
        public string Desc
        {
            get
            {
                return LocaleManager.GetStringById(LocaleManager.FRAME_DESC, null, Frame_id.ToString());
            }
        }
        /// <summary>
        /// Missing keys come through Value&lt;T&gt; as 0 or null; Have is not filled here.
        /// </summary>
        public FrameDetail(JObject obj)
        {
            Frame_id = obj.Value<int>("id");
            Catalog = obj.Value<int>("catalog");
            Condition = obj.Value<string>("condition");
            Icon = obj.Value<string>("icon");

        }
    }
}
