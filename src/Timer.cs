/*
 * Shrinks a bar's x scale from coutdownTimer toward 0 by 0.0001 per physics step, and loads the
 * "Winning" scene when it reaches zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Timer : MonoBehaviour
{

    public float coutdownTimer = 1;
    public GameObject timerBar;

    void FixedUpdate()
    {
        if(coutdownTimer >= 0)
        {
            timerBar.transform.localScale = new Vector3(coutdownTimer, 1, 1);
            // From the default of 1 this takes 10,000 steps, about 200 s at the default 0.02 s
            // fixed step.
            coutdownTimer -= 0.0001f;
        }

        if(coutdownTimer <= 0)
        {
            SceneManager.LoadScene("Winning");
        }
    }
}
