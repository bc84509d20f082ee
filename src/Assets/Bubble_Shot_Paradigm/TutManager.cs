/*
 * Shows the tutorial for the level GameManager loads by instantiating, under this panel, the
 * prefab named by the next level number plus "Res", for example "3Res" after level 2. Dismiss
 * resumes time and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutManager : MonoBehaviour
{
    public Image[] EntityImages;
    public Image TutImage;
    public Text TutText;
    public GameObject Tut;
    // Use this for initialization
    void Start()
    {

        GameObject go = GameObject.FindGameObjectWithTag("GameController");
        int tutIndex =go.GetComponent<GameManager>().Lastlevel;
        tutIndex++;
        
        Tut = Resources.Load<GameObject>(tutIndex + "Res");
        GameObject tutorial = Instantiate(Tut);
        tutorial.transform.SetParent(transform);
        tutorial.transform.position = gameObject.transform.position;
          TutImage.gameObject.AddComponent<Animator>();
    }
    public void Dismiss()
    {
        Time.timeScale = 1;
        gameObject.SetActive(false);
    }
}
