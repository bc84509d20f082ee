/*
 * Drives one grid bubble whose type is also its remaining hit count: Black takes three hits, Red
 * two, Purple one. A hit comes from a click, which also spends one of GameManager's moves, or from
 * touching the GreenBubble layer. Each hit lowers the type by one and swaps the child model to
 * match. The last hit on a Purple bubble fires four projectiles outward before it bursts, so pops
 * can chain across the grid.
 */
using UnityEngine;
using UnityEngine.UI;

public class BubbleCtrl : MonoBehaviour
{
    #region members

    /// <summary>
    /// Values are hit counts; 0, reached only by decrementing, means popped.
    /// </summary>
    public enum BubbleType
    {
        Purple = 1,
        Red,
        Black
    }

    public AudioSource ExplodingSound;
    public GameObject ParticleMan;

    public GameObject[] BubbleCache;
    public BubbleType BblType;
    public float VerticalSpeedModifier;
    public float HorizontalSpeedModifier;
    public GameObject[] ModelCache;
    public GameObject CurrentModel;
    #endregion

    #region Unity events
    public void OnDestroy()
    {        
        StopAllCoroutines();
    }
    // Use this for initialization
    void Start()
    {
        // BblType must already be set here; GameManager.Buildlvl assigns it right after
        // Instantiate, which is still before Start runs.
        BubbleApperanceBasedOnType();
        ExplodingSound = GetComponent<AudioSource>();
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    #endregion

    #region Public methods
    public void BubbleApperanceBasedOnType()
    {
        // ModelCache indexes 0, 1 and 2 pair with Purple, Red and Black; a type of 0 matches no
        // case, so no model is made.
        switch (BblType)
        {
            case BubbleType.Purple:
                GameObject go = Instantiate(ModelCache[0], transform.position, Quaternion.identity);
                go.transform.SetParent(gameObject.transform);
                CurrentModel = go;
                break;
            case BubbleType.Red:
                GameObject go1 = Instantiate(ModelCache[1], transform.position, Quaternion.identity);
                go1.transform.SetParent(gameObject.transform);
                CurrentModel = go1;

                break;
            case BubbleType.Black:
                GameObject go2 = Instantiate(ModelCache[2], transform.position, Quaternion.identity);
                go2.transform.SetParent(gameObject.transform);
                CurrentModel = go2;
                break;                                                           
        }
    }

    public void OnMouseDown()
    {
        // Clicks are ignored while UiManager.Pause holds time at zero, so no move is spent.
        if (Time.timeScale == 0)
        {
            return;
        }

        GameObject gm =   GameObject.FindGameObjectWithTag("GameController");
        gm.GetComponent<GameManager>().Action();
            HitMgmnt();        
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.gameObject.layer == LayerMask.NameToLayer("GreenBubble"))
        {
            HitMgmnt();
        }
    }

    #endregion

    #region Manage Quota
    public void HitMgmnt()
    {

        // A bubble at 0 is already bursting; returning keeps the type from going below zero.
        if (BblType<= 0)
        {
            return;
        }

        // SpawnOnHit runs before the decrement, so a Purple bubble fires its projectiles on the
        // hit that pops it.
        SpawnOnHit();
        LifeMgmnt();
    }
    public void LifeMgmnt()
    {
        BblType -= 1;
        Destroy(CurrentModel);

        BubbleApperanceBasedOnType();

        if (BblType <= 0)
        {         
            ExplodingSound.Play();
            GetComponent<SpriteRenderer>().enabled = false;
            GetComponent<Collider2D>().enabled = false;
            GameObject go = Instantiate(ParticleMan, transform.position, Quaternion.identity);
            go.GetComponent<ParticleSystem>().Play();
            // The object stays three seconds with sprite and collider off so its own AudioSource
            // can finish; its Bubble tag still counts in GameManager.LevelState until then.
            Destroy(gameObject, 3);
        }
    }
    public void SpawnOnHit()
    {
        if (BblType == BubbleType.Purple)
        {
            GameObject BubbleL = Instantiate(BubbleCache[0]);
            BubbleL.transform.rotation = transform.rotation;
            // Projectile moves along Direction in local space, so the copied rotation turns all
            // four directions together.
            BubbleL.GetComponent<Projectile>().Direction = Vector2.right;
            BubbleL.transform.position = transform.position;

            GameObject BubbleR = Instantiate(BubbleCache[0]);
            BubbleR.GetComponent<Projectile>().Direction = Vector2.left;
            BubbleR.transform.rotation = transform.rotation;
            BubbleR.transform.position = transform.position;

            GameObject BubbleU = Instantiate(BubbleCache[0]);
            BubbleU.transform.rotation = transform.rotation;
            BubbleU.GetComponent<Projectile>().Direction = Vector2.up;
            BubbleU.transform.position = transform.position;


            GameObject BubbleD = Instantiate(BubbleCache[0]);
            BubbleD.transform.rotation = transform.rotation;
            BubbleD.GetComponent<Projectile>().Direction = Vector2.down;
            BubbleD.transform.position = transform.position;
        }
    }

    #endregion
}
