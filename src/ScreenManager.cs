/*
 * Switches scenes: a UI button and the R key load "TestAI", and the M key loads "TestLayers".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenManager : MonoBehaviour
{
    public void OnButtonClick()
    {
        SceneManager.LoadScene("TestAI");
    }   
    
    void Update()
    {
        // GetKeyDown is true only in the frame the key goes down, so one press loads once.
        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene("TestAI");

        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            SceneManager.LoadScene("TestLayers");
        }
    }
}
