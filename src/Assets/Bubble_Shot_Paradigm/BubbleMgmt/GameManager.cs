/*
 * Loads the level after the one saved in PlayerPrefs from the XMlReader singleton, spawns its
 * bubbles on a grid and centres the camera over them. BubbleCtrl clicks call Action to spend
 * moves, and LevelState checks each frame for a win, which saves progress, or a loss. The
 * XMlReader must already exist when Awake runs, since init reads it through its static field.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The game manager will read the level data from the lvl reader and push it to the map,
/// it will be used as a global state passer to diferant scripts.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region members

    public static GameManager ManagerSingleton
    {
        get;
        set;
    }

    public Text LevelDesc;
    public Level CurrentLvl;
    public GameObject BubblePrefab;
    public Text Moves;
    public int Lastlevel;
    public GameObject[] BubblesToKill;

    public int NumberOfMoves;

    public AudioClip Fail;
    public AudioClip Succes;
    public GameObject SuccesPanel;
    public GameObject FailPanel;
    public bool won=false;

    public GameObject TutPanel;
    public AudioSource AudioSource;

    #endregion

    #region Unity Events
    public void OnDestroy()
    {
        StopAllCoroutines();
    }
    public void Awake()
    {
        if (XMlReader.thisobj == null)
        {
            throw new MissingComponentException("No Lvl Reader Found");
        }
        AudioSource = GetComponent<AudioSource>();
    }
    void Start()
    {         
        
        // GetInt returns 0 when nothing was saved, so a fresh save starts at level 1.
        Lastlevel = PlayerPrefs.GetInt("LastLevel");
        KickStart();
        PlaceCameraAppro();                     
    }
    void Update()
    {
        LevelState();      
    }
    #endregion
    public void KickStart()
    {
        init(Lastlevel+1);
        NumberOfMoves = CurrentLvl.allowedMove;
    }
    /// <summary>
    /// Puts the camera over the centre of the bubbles' bounding box, pulled back by the sum of the
    /// centre's x and y. Example: bubbles at (2.5, 2.5) and (7.5, 5) give a centre of (5, 3.75) and
    /// a camera z of -8.75.
    /// </summary>
    public void PlaceCameraAppro()
    {
        float ax = int.MaxValue;
        float bx = 0;
        float ay = int.MaxValue;
        float by = 0;
        GameObject[] BubblesGameObjs= GameObject.FindGameObjectsWithTag("Bubble");

        foreach (var item in BubblesGameObjs)
        {
            if(ax>item.transform.position.x)
            {
                ax = item.transform.position.x ;
            }
            if (ay > item.transform.position.y)
            {
                ay = item.transform.position.y ;
            }
            if (bx < item.transform.position.x)
            {
                bx = item.transform.position.x ;
            }
            if (by < item.transform.position.y)
            {
                by = item.transform.position.y;
            }
        }
        var distance = (by - ay) / 2 + ay + ((bx - ax) / 2 + ax);
       
        Camera.main.transform.position = new Vector3((bx - ax) / 2 + ax, (by - ay) / 2 + ay, -1*distance);
    }

    #region Gameplay mechanics
    public void Action()
    {
        // LevelState fails the level only below zero, so every allowed move is usable: with
        // allowedMove 3, the fourth click makes -1.
        NumberOfMoves--;
        Moves.text = NumberOfMoves.ToString();
    }
    public void init(int lvlNum)
    {
        CurrentLvl = XMlReader.thisobj.GetLevel(lvlNum);

        Buildlvl();
    }
    public void Buildlvl()
    {       
        LevelDesc.text = "Level " + CurrentLvl.lvlId;
        Moves.text =  CurrentLvl.allowedMove.ToString();
        // Rows and columns count from 1 and must match the "i,j" names LevelEditor gives its
        // cells; an EmptyLvl has 0 rows, so nothing is built and its null Bubbles list is never
        // read.
        for (int i = 1; i <= CurrentLvl.row; i++)
        {
            for (int j = 1; j <= CurrentLvl.column; j++)
            {             

                Bubble DefinedBubble = CurrentLvl.Bubbles.FirstOrDefault(item => item.position == i.ToString() + "," + j.ToString());

                if (DefinedBubble==null)
                {
                    continue;
                }
                // Cells are 2.5 units apart with row on x and column on y: "2,3" lands at (5,
                // 7.5).
                Vector3 pos = new Vector3(i * 2.5f, j * 2.5f,0);
                GameObject currentBbl = Instantiate<GameObject>(BubblePrefab);
                currentBbl.transform.position = pos;
                currentBbl.name = DefinedBubble.position;
                currentBbl.tag = "Bubble";
                // Power 1, 2 or 3 becomes Purple, Red or Black, which is also the number of hits
                // needed.
                currentBbl.GetComponent<BubbleCtrl>().BblType = (BubbleCtrl.BubbleType)DefinedBubble.power;

            }
        }
    }
    public void LevelState()
    {
        if (won)
        {
            return;
        }
        // The FailPanel check keeps the sound and panel from restarting every frame.
        if (NumberOfMoves < 0 && GameObject.FindGameObjectsWithTag("Bubble").Length > 0 && !FailPanel.activeSelf)
        {
            AudioSource.clip = Fail;
            AudioSource.Play();
            FailPanel.SetActive(true);
        }
        // Popped bubbles keep their tag until destroyed, so a win shows only after the last one is
        // gone; won then stops further checks and a second save.
        if (GameObject.FindGameObjectsWithTag("Bubble").Length == 0 && NumberOfMoves>=0)
        {
            AudioSource.clip = Succes;
            AudioSource.Play();
            PlayerPrefs.SetInt("LastLevel", ++Lastlevel);
            SuccesPanel.SetActive(true);
            won = true;      
        }

    }

    public void ShowTutorial()
    {
        // The panel opens only when the PlayerPrefs key named by the level id holds 1.
        int info = PlayerPrefs.GetInt(CurrentLvl.lvlId.ToString());
        if (info == 1)
        {
            TutPanel.SetActive(true);
        }   
    }

    #endregion

    #region Wrap up

    public void OnMouseDrag()
    {

    }
    #endregion
}
