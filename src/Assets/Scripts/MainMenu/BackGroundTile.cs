/*
 * Stretches a background quad to half the screen's pixel size and scrolls its main texture by
 * speed each second, through the renderer's own material instance.
 */
using UnityEngine;

public class BackGroundTile : MonoBehaviour
{
    public Camera mainCam;
    public Material Mat;
    public Vector2 offset;
    public Vector2 speed;
    // Use this for initialization
    void Start()
    {
        mainCam = Camera.main;
        Debug.Log(mainCam.fieldOfView);
        transform.localScale = new Vector3(mainCam.pixelWidth / 2, mainCam.pixelHeight / 2, 1);
        Mat = GetComponent<Renderer>().material;
        offset = Mat.GetTextureOffset("_MainTex");
    }
    void Update()
    {
        offset += speed * Time.deltaTime;
        Mat.SetTextureOffset("_MainTex",offset);
    }
}
