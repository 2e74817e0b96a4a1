/*
 * Quits the application on any frame the Escape key is held.
 */
using UnityEngine;

public class DebugQuitScript : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
