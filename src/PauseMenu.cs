using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// Freezes play through Time.timeScale and toggles the pause menu with the Cancel button.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public bool gamePaused;             // Boolean used in other scripts to check when the game is paused
    public GameObject menu;             // Variable created for the pause menu
    
    public CameraMovement cameraScript; // Component reference to the camera script
    public PlayerMovement playerScript; // Component reference to the player script
    public ButtonActions buttonScript;

    public bool pauseButtonPressed;

    void Start()
    {
        // Resets the time scale in case a previous scene was left paused.
        Time.timeScale = 1;
    }

    void Update()
    {
        // Time.timeScale = 0 when the game is paused and Time.timeScale = 1 when game is running
        if (gamePaused == true)
        { 
            // Reapplied every frame from gamePaused, so any other timeScale change is overwritten
            // here.
            Time.timeScale = 0;
        }
        else  
        {
            Time.timeScale = 1;
        }




        // If statement that determines whether to run the pause script or resume game script on key press of the cancel input
        // Labeled "Cancel" in Unity under edit -> project settings -> Input
        if (Input.GetButtonDown("Cancel") && gamePaused == false)
        {
            // Only one branch runs per press, so a single key press never pauses and resumes in
            // the same frame.
            PauseGame();
        }
        else if (Input.GetButtonDown("Cancel") && gamePaused == true)
        {
            ResumeGame();
        }
    }

    // Manages pausing the game
    public void PauseGame()
    {
        // Sets Game paused to true
        gamePaused = true;
        FunctionList.isPaused = true;

        // Disables camera and player scripts to stop player from doing anything
        cameraScript.enabled = false;
        // Disabling the scripts blocks input handled outside physics time, which timeScale alone
        // would not stop.
        playerScript.enabled = false;

        // Turns on pause menu onscreen
        menu.SetActive(true);
    }

    // Manages resuming the game
    public void ResumeGame()
    {
        // Sets gamePaused to false to resume gameplay
        gamePaused = false;
        FunctionList.isPaused = false;

        // Turns the scripts back on so the player can control the game
        cameraScript.enabled = true;
        playerScript.enabled = true;

        // Turns off the pause menu
        menu.SetActive(false);
    }
}
