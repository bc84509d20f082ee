using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// The XML Reader will be able to complie multiple levels.
/// </summary>
public class XMlReader : MonoBehaviour
{
    #region members
    public string XmlFileName;
    public List<Level> Levels;
    public static XMlReader thisobj;
    public static int i;
    #endregion
    #region Unity Events
    public void OnDestroy()
    {
        StopAllCoroutines();
    }
    public void Awake()
    {

        // A copy arriving with a later scene destroys itself, so the level list loaded first is
        // kept.
        if (thisobj != null)//if there is already a level reader no need to load a new one
        {
            Destroy(gameObject);
            return;
        }
        thisobj = this; //Be a singleton
        DontDestroyOnLoad(this.gameObject); //keep it alive across scene loads
        Levels = new List<Level>();
    }
    #endregion
    #region Gets a level
    public Level GetLevel(int id)
    {
        // Levels are parsed on first request and stay cached for later calls.
        if (Levels.Count == 0)
        {
            CompileLvls();
        }
        foreach (var item in Levels)
        {
            if (item.lvlId == id)
            {
                return item;
            }
        }
        // The placeholder has id 12345 and 0 rows, columns and moves, so Buildlvl places no
        // bubbles.
        return Level.EmptyLvl(); //return an empty lvl if not found          
    }



    #endregion
    #region Inner methods
    public void CompileLvls()
    {
        // XmlFileName is a Resources path without extension. Load returns null if no such asset
        // exists.
        TextAsset textAsset =  Resources.Load<TextAsset>( XmlFileName);
        StringReader fileStream = new StringReader(textAsset.text);
  
        
        XmlTextReader xmlReader = new XmlTextReader(fileStream);
        // With no resolver, external DTDs and entities are not fetched.
        xmlReader.XmlResolver = null;

        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Level>));


        Levels = xmlSerializer.Deserialize(xmlReader) as List<Level>;
    }
    #endregion


}
