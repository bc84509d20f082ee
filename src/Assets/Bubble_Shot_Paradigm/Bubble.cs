/*
 * Serializable level data that XmlSerializer reads and writes as a list of Level: each holds grid
 * size, move limit, tutorial resource name and bubbles placed by a "row,column" string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Bubble
{


    public int power;
    public string position;
}
[Serializable]
public class Level
{
    public int lvlId;
    public string lvlDescription;
    public int row;
    public int column;
    public int allowedMove; //how many shoots to finish the level
    public List<Bubble> Bubbles;
    public string TutRes;

    public static Level EmptyLvl()
    {
        Level lv = new Level();
        lv.lvlId = 12345;
        lv.lvlDescription = "Not Found 404 error";
        return lv;
    }

}
