/*
 * Holds an adventure's Hp, Idx, Hp_stamp and Troop_idx, all set once through the constructor,
 * where troop_id fills Troop_idx.
 */
namespace HotFix_Common
{
   public class AdventureInfo
    {
        public int Hp { get; set; }
        public int Idx { get; set; }
        public int Hp_stamp { get; set; }
        public int Troop_idx { get; set; }

        public AdventureInfo(int hp, int idx, int hp_stamp, int troop_id)
        {
            Hp = hp;
            Idx = idx;
            Hp_stamp = hp_stamp;
            Troop_idx = troop_id;
        }
    }
}
