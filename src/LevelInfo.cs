/*
 * Holds a level's name, a string and a loading screen value as Unity-serialized private fields,
 * each exposed through a plain get/set property with no checks.
 */
using System;

using UnityEngine;

[Serializable]
public class LevelInfo
{
    [SerializeField]
    private string mo_Name;
    
    [SerializeField]
    private string mo_String;
    
    [SerializeField]
    private string mo_LoadingScreen;
    
    public string Name
    {
        get{ return mo_Name;}
        set{mo_Name = value;}
    }
    
    public string String
    {
        get{ return mo_String;}
        set{mo_String = value;}
    }
    public string LoadingScreen
    {
        get{ return mo_LoadingScreen;}
        set{mo_LoadingScreen = value;}
    }
}
