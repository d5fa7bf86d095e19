/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace AssetBundleFramework.HotFix_Common
{
    public class LevelLoadMgr
    {
        public LevelLoadMgr()
        {
        }
    }
}
