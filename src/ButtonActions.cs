/*
 * Gives UI buttons three actions: load a named scene asynchronously, quit the application, or
 * resume play through the assigned pause menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonActions : MonoBehaviour
{
    public PauseMenu myPauseMenu;

    public void ChangeScene(string sceneToChangeTo)
    {
        SceneManager.LoadSceneAsync(sceneToChangeTo);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ResumeButtonClick()
    {
        myPauseMenu.ResumeGame();
    }
}
