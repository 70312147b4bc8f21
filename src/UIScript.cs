/*
 * Menu button handlers that quit the application or load a scene by build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIScript : MonoBehaviour 
{
    public void QuitGame()
    {
        Application.Quit();
    }

    public void LoadScene (int sceneIndex) 
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(sceneIndex);
    }
}
