/*
 * Builds levels from UI input and saves them to Level.xml. GenerateGrid lays out one input field
 * per cell, named "row,column"; AddLevel and AddNext turn the filled cells and header fields into
 * a Level kept in memory. AddToXml merges these with the file's levels and rewrites it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
/// <summary>
/// This will allow for quick level creation ...
/// </summary>
public class LevelEditor : MonoBehaviour {

    public InputField InputField;
    public InputField X;
    public InputField Y;
    public InputField LvlId;
    public InputField LvlTut;
    public InputField LvlMove;
    List<Level> lvlList = new List<Level>();
   
    void Start ()
    {

        

	}
    public void AddNext()
    {
        AddLevel();
        // int.Parse throws on empty or non-numeric text, here and in AddLevel and GenerateGrid.
        int num = int.Parse(LvlId.text);
        num++;
        Clear();
        // Clear empties LvlId, so the incremented id is written back after it; LvlMove is not
        // cleared and carries over.
        LvlId.text = num.ToString();
    }

    private void AddLevel()
    {

        Level lvl = new Level();
        //Generate the level
        lvl.lvlId = int.Parse(LvlId.text);
        lvl.allowedMove = int.Parse(LvlMove.text);
        lvl.row = int.Parse(X.text);
        lvl.column = int.Parse(Y.text);
        lvl.Bubbles = GatherBubbles();
        lvl.TutRes = LvlTut.text;
        //generate the level
        lvlList.Add(lvl);
    }
    public void Clear()
    {
        X.text = string.Empty;
        Y.text = string.Empty;
        LvlId.text = string.Empty;
        LvlTut.text = string.Empty;
        // Grid copies take the BubblePlaces tag from the InputField template, which is how they
        // are found here.
        var lst = GameObject.FindGameObjectsWithTag("BubblePlaces");
        foreach (var item in lst)
        {
            Destroy(item.gameObject);
        }
    }
    public void GenerateGrid()
    {
        int x= int.Parse(X.text);
        int y = int.Parse(Y.text);
        var pos = X.GetComponent<RectTransform>().localPosition;
        for (int i = 1; i <= x; i++)
        {
            for (int j = 1; j <= y; j++)
            {

                InputField go = Instantiate<InputField>(InputField);
                go.transform.SetParent(gameObject.transform);
                go.gameObject.name = i + "," + j;
                go.transform.localScale = Vector3.one;
                // Row i steps 80 pixels along x past X's field plus 100; column j steps 20 pixels
                // along y.
                go.GetComponent<RectTransform>().localPosition = new Vector3(pos.x + 100 + i * 80, j * 20, 0);

            }
        }
    }

    public List<Bubble> GatherBubbles()
    {       
        IEnumerable<InputField> BubbleInputs = FindObjectsOfType<InputField>().Where(item => item.tag == "BubblePlaces");
        // A blank cell means no bubble; a cell holding 3 becomes a Black bubble at its name's
        // position.
        BubbleInputs = BubbleInputs.Where(item => item.text !="");

        List<Bubble> BubbleSetting = new List<Bubble>();
        foreach (var item in BubbleInputs)
        {
            Bubble bubble = new Bubble();
            bubble.position = item.name;
            bubble.power = int.Parse(item.text);
            BubbleSetting.Add(bubble);
        }


        return BubbleSetting;
    }

    public void AddToXml()
    {
        //the file must be in the correct path
        ReadFirst();        
        // ReadFirst must run first: it creates the file that Truncate needs, and it appends the
        // stored levels after the new ones.
        using (FileStream fileStream = new FileStream("Level.xml", FileMode.Truncate))
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Level>));
            xmlSerializer.Serialize(fileStream, lvlList);
            // Emptying the list keeps the next AddToXml from writing these levels twice.
            lvlList.Clear();
        }
    }
    private void ReadFirst()
    {
        //the file must be in the correct path
        using (FileStream fileStreamed = new FileStream("Level.xml", FileMode.OpenOrCreate))
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Level>));
            try
            {
                // Duplicate ids are kept; XMlReader.GetLevel returns the first match, which is the
                // newer level.
                lvlList.AddRange(xmlSerializer.Deserialize(fileStreamed) as List<Level>);
            }catch(System.Xml.XmlException) when (fileStreamed.Length == 0)
            {
                // An empty, newly created file makes Deserialize throw; only that case is logged
                // and skipped.
                Debug.Log("File Is not There ...");
            }
            catch (System.InvalidOperationException) when (fileStreamed.Length == 0)
            {
                Debug.Log("File Is not There ...");
            }
        }
    }

}
