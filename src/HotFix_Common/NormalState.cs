/*
 * The default unit state, named normal. Its only work is binding the battle unit in onInit, while
 * entering, exiting and updateLogic do nothing.
 */
using LockStep;
namespace HotFix_Common
{
    public class NormalState : BaseState
    {
        /// <summary>
        /// Sets the name at construction, so it is in place before any hook runs.
        /// </summary>
        public NormalState() {
            init();
        }
        void init()
        {
            m_scName = "normal";

        }
        #region override interface

        public override void onInit(BattleUnitObject args)
        {
            m_unit = args;
        }
        public override void onEnter(Fix64 args)
        {
           
        }
        public override void onExit()
        {
        }
        public override void updateLogic()
        {

        }
        #endregion
    }
}
