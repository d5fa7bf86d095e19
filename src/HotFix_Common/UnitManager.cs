using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    /// <summary>The unit table (Json/basic_unit.json), loaded once and looked up by id.</summary>
    public class UnitManager : BasicTable<UnitManager, UnitBase>
    {
        protected override string Path { get { return "Json/basic_unit.json"; } }

        protected override UnitBase Entry(JObject row)
        {
            return new UnitBase(row);
        }

        /// <summary>The entry with this id; null when there is none.</summary>
        public UnitBase getUnitBaseById(int id)
        {
            return list.Find(x => x.unitId == id);
        }
    }
}
