// The host's part, done as the mod loader and the engine do it: the game's database and a save built
// from the arguments, the mod created and its hooks called, then Start on each saved item.
// dotnet run --project example -- <world seed> <template>:<save number> ...
using System;
using System.Linq;
using UnityEngine;

public static class Host
{
    public static readonly string[] Templates = { "gcar02hood", "gcar04hood", "gcar05hood", "gcar06hood", "gcar07engine", "gcar07coolant" };

    /// <summary>As the game does on start: the world seed and the item database, each template with its own id.</summary>
    public static void StartGame(int seed)
    {
        mainscript.M = new GameObject("main").AddComponent<mainscript>();
        mainscript.M.seed = seed;
        itemdatabase.d = new GameObject("itemdatabase").AddComponent<itemdatabase>();
        for (int i = 0; i < Templates.Length; i++)
        {
            GameObject template = new GameObject(Templates[i]);
            template.AddComponent<tosaveitemscript>().id = i + 1;
            typeof(itemdatabase).GetField(Templates[i]).SetValue(itemdatabase.d, template);
        }
        savedatascript.d = new GameObject("savedata").AddComponent<savedatascript>();
    }

    /// <summary>
    /// As the game does on loading a save: one item a "template:save number", listed under its save number,
    /// with a filter below it whose mesh name contains "ood" and one whose does not.
    /// A name that is no template gives id 0, which no template has.
    /// </summary>
    public static GameObject AddSavedItem(string template, int save)
    {
        GameObject item = new GameObject(template);
        tosaveitemscript tosave = item.AddComponent<tosaveitemscript>();
        tosave.id = Array.IndexOf(Templates, template) + 1;
        tosave.idInSave = save;
        foreach (string mesh in new[] { "hood", "latch" })
        {
            GameObject part = new GameObject(mesh);
            part.AddComponent<MeshFilter>().mesh = new Mesh { name = mesh };
            part.transform.SetParent(item.transform);
        }
        savedatascript.d.toSaveStuff[save] = tosave;
        return item;
    }

    /// <summary>The names of the mod's components on an item, comma-separated.</summary>
    public static string Scripts(GameObject item)
    {
        return string.Join(",", item.GetComponentsInChildren<MonoBehaviour>().Where(c => c.GetType().DeclaringType == typeof(hoods.hoods)).Select(c => c.GetType().Name));
    }

    public static void Main(string[] args)
    {
        hoods.hoods mod = new hoods.hoods();
        Console.WriteLine($"{mod.Name} {mod.Version} by {mod.Author} ({mod.ID})");
        StartGame(int.Parse(args[0]));
        if (mod.LoadInDB)
        {
            mod.dbLoad();
        }
        foreach (string[] arg in args.Skip(1).Select(arg => arg.Split(':')))
        {
            AddSavedItem(arg[0], int.Parse(arg[1]));
        }
        mod.OnLoad();
        foreach (tosaveitemscript item in savedatascript.d.toSaveStuff.Values)
        {
            item.gameObject.SendMessage("Start");
        }
        foreach (tosaveitemscript item in savedatascript.d.toSaveStuff.Values)
        {
            GameObject obj = item.gameObject;
            string meshes = string.Join(",", obj.GetComponentsInChildren<MeshFilter>().Select(f => f.mesh.name));
            Console.WriteLine($"save {item.idInSave} {obj.name}: scripts [{Scripts(obj)}] meshes [{meshes}] scale {obj.transform.localScale.x}");
        }
    }
}
