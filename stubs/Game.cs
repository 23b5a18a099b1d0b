// Stand-in for the game's own scripts that the mod reads: only the members it and the host example use.
using System.Collections.Generic;
using UnityEngine;

public class mainscript : MonoBehaviour
{
    public static mainscript M;
    public int seed;
    public bool load;
}

public class savedatascript : MonoBehaviour
{
    public static savedatascript d;
    public Dictionary<int, tosaveitemscript> toSaveStuff = new Dictionary<int, tosaveitemscript>();
}

public class itemdatabase : MonoBehaviour
{
    public static itemdatabase d;
    public GameObject gcar02hood, gcar04hood, gcar05hood, gcar06hood, gcar07engine, gcar07coolant;
}

public class tosaveitemscript : MonoBehaviour
{
    public int id;
    public int idInSave;
}

public class partconditionscript : MonoBehaviour { }

public class massScript : MonoBehaviour { }
