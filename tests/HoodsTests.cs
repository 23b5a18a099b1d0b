/*
 * Tests drive the hoods mod through the Host's game setup. Each one adds saved items, calls dbLoad
 * or OnLoad, sends Start, and checks the component names, mesh names and scale that result. The
 * game's statics and the mod's prefab fields are shared by every test, so each test begins from
 * the state the constructor rebuilds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so the tests that share the game's and the mod's statics never run side by side.
public class HoodsTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test and gives it fresh
    /// game statics with seed 1000.
    /// </summary>
    public HoodsTests()
    {
        // The second dbLoad below keeps the prefabs it already has, so clearing this stops a test
        // from reusing the Dacia prefab an earlier test loaded.
        hoods.hoods.DaciaHoodPrefab = null;
        Host.StartGame(1000);
    }

    /// <summary>
    /// Names come from the item's own filters first, then its children in order; an item from
    /// AddSavedItem gives ["hood", "latch"].
    /// </summary>
    private static string[] Meshes(GameObject item) => item.GetComponentsInChildren<MeshFilter>().Select(f => f.mesh.name).ToArray();

    [Fact]
    public void HostRunsTheModOnASave()
    {
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Main prints the mod header, then one line per saved item in the order the items were
        // added: 404 first, then 7.
        Host.Main(new[] { "1000", "gcar04hood:404", "gcar07engine:7" });
        Assert.Equal(new[]
        {
            "More Hoods 1.0a by Dalsario and Eldenex (DalsarioAndEldenexHoods)",
            "save 404 gcar04hood: scripts [DaciaScript] meshes [DaciaHood_default,latch] scale 1",
            "save 7 gcar07engine: scripts [SimpleResize] meshes [hood,latch] scale 0.85",
        }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void DbLoadLoadsTheBundleOnceAndGivesEachTemplateOneComponent()
    {
        hoods.hoods mod = new hoods.hoods();
        mod.dbLoad();
        GameObject[] prefabs = { hoods.hoods.DaciaHoodPrefab, hoods.hoods.GolfHoodPrefab, hoods.hoods.lada2101prefab, hoods.hoods.lada2105prefab };
        // The prefab names are the asset names read from the mod's bundle file.
        Assert.Equal(new[] { "DaciaHoodPrefab.prefab", "GolfHoodPrefab.prefab", "Lada2101Prefab.prefab", "Lada2105Prefab.prefab" }, prefabs.Select(p => p.name));
        mod.dbLoad();
        Assert.Equal(prefabs, new[] { hoods.hoods.DaciaHoodPrefab, hoods.hoods.GolfHoodPrefab, hoods.hoods.lada2101prefab, hoods.hoods.lada2105prefab });
        itemdatabase d = itemdatabase.d;
        // The six templates are listed in the same order as the fields in itemdatabase.
        Assert.Equal(new[] { "lada2101script", "DaciaScript", "lada2105script", "GolfScript", "SimpleResize", "SimpleResize" },
            new[] { d.gcar02hood, d.gcar04hood, d.gcar05hood, d.gcar06hood, d.gcar07engine, d.gcar07coolant }.Select(Host.Scripts));

        // A bundle without the Dacia prefab falls back to its last GameObject.
        string bundle = Path.Combine(AppContext.BaseDirectory, "Assets", mod.ID, "sabiassets");
        string[] lines = File.ReadAllLines(bundle);
        File.WriteAllLines(bundle, lines.Where(line => !line.StartsWith("DaciaHoodPrefab")));
        try
        {
            hoods.hoods.DaciaHoodPrefab = null;
            mod.dbLoad();
            Assert.Equal("Lada2105Prefab.prefab", hoods.hoods.DaciaHoodPrefab.name);
        }
        finally
        {
            // Restoring the file in finally keeps the full bundle for later tests even if an
            // assertion fails.
            File.WriteAllLines(bundle, lines);
        }
    }

    [Fact]
    public void OnLoadGivesSavedItemsTheComponentOfTheTemplateWithTheirId()
    {
        // "no template" gets id 0 and save number 7, so it should receive no component and Scripts
        // returns "".
        GameObject[] items = Host.Templates.Append("no template").Select((template, i) => Host.AddSavedItem(template, i + 1)).ToArray();
        // A null entry in the save data must not stop OnLoad from handling the other items.
        savedatascript.d.toSaveStuff[99] = null;
        new hoods.hoods().OnLoad();
        Assert.Equal(new[] { "lada2101script", "DaciaScript", "lada2105script", "GolfScript", "SimpleResize", "SimpleResize", "" }, items.Select(Host.Scripts));
    }

    [Fact]
    public void OnLoadLeavesTheSaveDataAloneWhileTheGameIsLoading()
    {
        GameObject item = Host.AddSavedItem("gcar04hood", 1);
        // While loading is set, the saved item stays without a script, yet the template in the
        // database still gets DaciaScript.
        mainscript.M.load = true;
        new hoods.hoods().OnLoad();
        Assert.Equal("", Host.Scripts(item));
        Assert.Equal("DaciaScript", Host.Scripts(itemdatabase.d.gcar04hood));
    }

    [Theory]
    [InlineData("gcar04hood", typeof(hoods.hoods.DaciaScript), 0, 3, 4, "DaciaHood_default")]
    [InlineData("gcar06hood", typeof(hoods.hoods.GolfScript), 1000, 601, 602, "GolfHood_default")]
    [InlineData("gcar02hood", typeof(hoods.hoods.lada2101script), 1000, 202, 203, "Lada2101Hood_default")]
    [InlineData("gcar05hood", typeof(hoods.hoods.lada2105script), 1000, 502, 503, "Lada2105Hood_default")]
    public void HoodTakesThePrefabMeshOnAHitOnly(string template, Type script, int seed, int hit, int miss, string prefabMesh)
    {
        mainscript.M.seed = seed;
        GameObject hitItem = Host.AddSavedItem(template, hit), missItem = Host.AddSavedItem(template, miss);
        new hoods.hoods().OnLoad();
        hitItem.SendMessage("Start");
        missItem.SendMessage("Start");
        Assert.Equal(new[] { prefabMesh, "latch" }, Meshes(hitItem));
        Assert.Equal(new[] { "hood", "latch" }, Meshes(missItem));

        GameObject unsaved = new GameObject("unsaved");
        unsaved.AddComponent<MeshFilter>().mesh = new Mesh { name = "hood" };
        // The script type is only known at run time, so AddComponent is called through reflection;
        // this object has no tosaveitemscript, and Start must leave its mesh alone.
        typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(script).Invoke(unsaved, null);
        unsaved.SendMessage("Start");
        Assert.Equal(new[] { "hood" }, Meshes(unsaved));
    }

    [Fact]
    public void EngineAndCoolantShrinkTo085AndStayThere()
    {
        GameObject[] items = { Host.AddSavedItem("gcar07engine", 1), Host.AddSavedItem("gcar07coolant", 2) };
        new hoods.hoods().OnLoad();
        foreach (GameObject item in items)
        {
            item.SendMessage("Start");
            // A second Start must keep the scale at 0.85 rather than shrink it again to 0.7225.
            item.SendMessage("Start");
            Assert.Equal(new Vector3(0.85f, 0.85f, 0.85f), item.transform.localScale);
        }
    }
}
