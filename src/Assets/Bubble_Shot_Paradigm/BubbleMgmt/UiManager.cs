/*
 * Button handlers for loading scenes, pausing and clearing saved progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
    public GameObject PausePnl;
    public bool pauseToggle = true;

    // Use this for initialization
    void Start()
    {
       
    }

    public void StartGame()
    {
        Application.LoadLevel("BubbletestGround");
    }
    public void MainMenu()
    {
        // timeScale survives scene loads, so leaving from pause would otherwise open the menu
        // frozen.
        Time.timeScale = 1;
        Application.LoadLevel("UiStage");
    }
    public void Pause()
    {
        // pauseToggle flips on each call, so one button both pauses and resumes.
        if(pauseToggle)
        {
            Time.timeScale = 0;
            PausePnl.SetActive(true);
            pauseToggle = !pauseToggle;
        }
        else
        {
            PausePnl.SetActive(false);
            Time.timeScale = 1;
            pauseToggle = !pauseToggle;
        }
    }
    public void ReloadLvl()
    {
        Application.LoadLevel(Application.loadedLevel);
    }


    public void Quit()
    {
        Application.Quit();
    }

    public void ClearSave()
    {

        // Without the key, GameManager reads 0 and starts again at level 1.
        PlayerPrefs.DeleteKey("LastLevel");
    }
}
