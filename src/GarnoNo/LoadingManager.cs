using UnityEngine.SceneManagement;

namespace GarnoNo
{
    /// <summary>
    /// Loads scenes; lives across scene loads.
    /// </summary>
    public class LoadingManager : MonoSingleton<LoadingManager>
    {
        public override void Init()
        {
            KeepAcrossScenes();
        }

        public virtual void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
        }
    }
}
