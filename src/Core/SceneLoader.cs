using UnityEngine;
using UnityEngine.SceneManagement;

namespace Core
{
    /// <summary>
    /// Loads the game's scenes by name. A fight scene is "Combat_" + the enemy's name, which
    /// CombatController reads back to set "&lt;Name&gt;Beat".
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        public const string MainLevel = "MainLevel";
        public const string WeddingCredits = "WeddingCredits";

        public void Reload()
        {
            SceneManager.LoadScene(GetSceneName());
        }

        public void LoadFight(string enemyName)
        {
            SceneManager.LoadScene("Combat_" + enemyName);
        }

        public void LoadMainLevel()
        {
            SceneManager.LoadScene(MainLevel);
        }

        public void LoadWeddingCredits()
        {
            SceneManager.LoadScene(WeddingCredits);
        }

        public string GetSceneName()
        {
            return SceneManager.GetActiveScene().name;
        }
    }
}
