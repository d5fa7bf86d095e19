/*
 * Describes one lottery box entry parsed from an AMF object. The two constructors differ only in
 * where the tag comes from: a caller argument or the object's own tag key. Name is looked up on
 * each read in the lottery box name table, using Box and Tag.
 */
using AMF;

namespace HotFix_Common
{
    public class LotteryDetail
    {
        public int Tag { get; set; }
        public int Box { get; set; }
        public int Icon_type { get; set; }
        public string Icon { get; set; }
        public string Loots { get; set; }
        public string Frame { get; set; }

        public string Name
        {
            get
            {
                return LocaleManager.GetStringById(LocaleManager.LOTTERY_BOX_NAME, Box.ToString(), Tag.ToString());
            }
        }
        public string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Used when the tag is known from outside, so data needs no tag key; every other key is
        /// required.
        /// </summary>
        public LotteryDetail(int tag, AMFObject data)
        {
            Tag = tag;
            Icon_type = int.Parse(data["icon_type"].ToString());
            Icon = data["icon"].ToString();
            Loots = data["loots"].ToString();
            Frame = data["frame"].ToString();
            Box = int.Parse(data["box"].ToString());
        }
        public LotteryDetail(AMFObject data)
        {
            Tag = int.Parse(data["tag"].ToString());
            Icon_type = int.Parse(data["icon_type"].ToString());
            Icon = data["icon"].ToString();
            Loots = data["loots"].ToString();
            Frame = data["frame"].ToString();
            Box = int.Parse(data["box"].ToString());
        }
    }
}
