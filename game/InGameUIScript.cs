/*
 * Pausing sets Time.timeScale to 0 and swaps the in-game UI for the pause panel. Home and Retry
 * set it back to 1 before loading, because the value carries over into the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InGameUIScript : MonoBehaviour
{

    public GameObject pause_Obj;
    public GameObject ingameUi;
    // Start is called before the first frame update
    void Start()
    {
        pause_Obj.SetActive(false);
        ingameUi.SetActive(true);
    }


    public void Paused()
    {
        Time.timeScale = 0;
        pause_Obj.SetActive(true);
        ingameUi.SetActive(false);
    }
    public void Resume()
    {
        Time.timeScale = 1;
        pause_Obj.SetActive(false);
        ingameUi.SetActive(true);
    }
    public void Home()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("MenuScene");
    }
    public void Retry()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("GamePlay");
    }
}
