using LockStep;
namespace HotFix_Common
{
    /// <summary>
    /// Base class for a battle unit's states. Its virtual hooks do nothing and are overridden per
    /// state, while it keeps the bound unit, the state's own name and the name of the state it came
    /// from.
    /// </summary>
    public class BaseState
    {
        protected BattleUnitObject m_unit;
        protected string m_scPrevStateName = "";
        protected string m_scName = "";

        public virtual void onInit(BattleUnitObject args)
        {

        }
        
        public virtual void onEnter(Fix64 args)
        {   
        }
        
        public virtual void onExit()
        {
        }

        public virtual void updateLogic()
        {

        }

        public void setPrevStateName(string stateName)
        {
            m_scPrevStateName = stateName;

        }

        public string getPrevStateName()
        {
            return m_scPrevStateName;

        }
    }
}
