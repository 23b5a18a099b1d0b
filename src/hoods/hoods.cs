/*
 * Gives four car bonnet items a chance to swap their mesh for one from an asset bundle, and
 * shrinks two engine-bay items. dbLoad loads the bundle once into static prefab fields and
 * attaches a per-car MonoBehaviour to each matching template in the item database. OnLoad calls
 * dbLoad, then attaches the same components to items already listed in the save data. Each
 * component's Start seeds System.Random from the item's save number, mixed with the world seed, so
 * the same item gets the same outcome on every load. On a hit it copies the prefab's first
 * "default" mesh into every child filter whose mesh name contains "ood", so the prefab statics
 * must be set before any Start runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TLDLoader;
using UnityEngine;


namespace hoods
{
    /// <summary>
    /// Mod entry point. The static fields below are shared by it and the nested components, which
    /// read the prefabs directly from here.
    /// </summary>
    public class hoods : TLDLoader.Mod
    {
        public override string ID => "DalsarioAndEldenexHoods"; //Your mod ID (unique)
        public override string Name => "More Hoods"; //You mod name
        public override string Author => "Dalsario and Eldenex"; //Your Username
        public override string Version => "1.0a"; //Version
        public override bool UseAssetsFolder => true;

        /// <summary>
        /// Null until dbLoad loads the bundle; the DaciaHoodPrefab check in dbLoad is what keeps
        /// the bundle from being loaded twice.
        /// </summary>
        public static GameObject DaciaHoodPrefab = null;
        public static MeshFilter DaciaHoodMesh = null;
        public static GameObject GolfHoodPrefab = null;
        public static MeshFilter GolfHoodMesh = null;
        public static GameObject lada2101prefab = null;
        public static MeshFilter lada2101filter = null;
        public static GameObject lada2105prefab = null;
        public static MeshFilter lada2105filter = null;
        public static GameObject skodaprefab = null;
        public static MeshFilter skodafilter = null;
        public static Material coinMaterial = null;
        public static Sprite coinSprite = null;
        public static System.Reflection.FieldInfo mountField = null;
        public static massScript pickup = null;
        public static bool turboMount = false;




        /// <summary>
        /// DisallowMultipleComponent keeps a second DaciaScript off the same object, on top of the
        /// GetComponent checks in OnLoad and dbLoad.
        /// </summary>
        [DisallowMultipleComponent]
        public class DaciaScript : MonoBehaviour
        {
            public float size;
            public Transform[] turbines;
            public MeshFilter[] hoodFilters;
            public MeshFilter[] prefabFilters;
            public partconditionscript condition;
            public int lastConditionState = 0;
            public int randomCh;

            public void Start()
            {
                tosaveitemscript tosave;
                if (base.gameObject.TryGetComponent(out tosave))
                {
                    // The seed is the save number times the world seed, or the save number squared
                    // when the world seed is 0. For example, idInSave 5 with seed 1000 gives 5000,
                    // and with seed 0 gives 25. The product wraps on overflow in the default
                    // unchecked context, but it stays the same for the same inputs.
                    System.Random rnd = new System.Random(tosave.idInSave * (mainscript.M.seed != 0 ? mainscript.M.seed : tosave.idInSave));
                    // Next(0, 3) returns 0, 1 or 2, and only 1 swaps the mesh, so roughly one item
                    // in three changes look.
                    randomCh = rnd.Next(0, 3);

                    // Includes this object's own filter as well as active children. Only filters
                    // whose mesh name contains "ood" are kept as swap targets.
                    hoodFilters = base.gameObject.GetComponentsInChildren<MeshFilter>();
                    hoodFilters = Array.FindAll(hoodFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("ood"));

                    // Reads the shared static prefab, so this throws if dbLoad has not loaded it
                    // yet.
                    prefabFilters = hoods.DaciaHoodPrefab.GetComponentsInChildren<MeshFilter>();
                    prefabFilters = Array.FindAll(prefabFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("default"));

                    // When this branch runs and there is at least one target, the prefab needs at
                    // least one filter whose mesh name contains "default", or index 0 throws. With
                    // no targets, the loop body never runs.
                    if (randomCh == 1)
                    {
                        for (int i = 0; i < hoodFilters.Length; i++)
                        {
                            hoodFilters[i].mesh = prefabFilters[0].mesh;
                            // Both assignments change the same filter; the sharedMesh assignment
                            // comes last, so the filter ends up showing the prefab's shared mesh.
                            hoodFilters[i].sharedMesh = prefabFilters[0].sharedMesh;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Works like DaciaScript but takes its mesh from GolfHoodPrefab. It has no
        /// DisallowMultipleComponent, so only the GetComponent checks in OnLoad and dbLoad prevent
        /// duplicates.
        /// </summary>
        public class GolfScript : MonoBehaviour
        {
            public float size;
            public Transform[] turbines;
            public MeshFilter[] hoodFilters;
            public MeshFilter[] prefabFilters;
            public partconditionscript condition;
            public int lastConditionState = 0;
            public int randomCh;

            public void Start()
            {
                tosaveitemscript tosave;
                if (base.gameObject.TryGetComponent(out tosave))
                {
                    // Uses the same seed formula as DaciaScript, so a Golf bonnet and a Dacia
                    // bonnet with the same save number make the same choice.
                    System.Random rnd = new System.Random(tosave.idInSave * (mainscript.M.seed != 0 ? mainscript.M.seed : tosave.idInSave));
                    randomCh = rnd.Next(0, 3);

                    hoodFilters = base.gameObject.GetComponentsInChildren<MeshFilter>();
                    hoodFilters = Array.FindAll(hoodFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("ood"));

                    // The Golf prefab must contain a filter whose mesh name contains "default" for
                    // index 0 below to hold.
                    prefabFilters = hoods.GolfHoodPrefab.GetComponentsInChildren<MeshFilter>();
                    prefabFilters = Array.FindAll(prefabFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("default"));

                    if (randomCh == 1)
                    {
                        for (int i = 0; i < hoodFilters.Length; i++)
                        {
                            hoodFilters[i].mesh = prefabFilters[0].mesh;
                            hoodFilters[i].sharedMesh = prefabFilters[0].sharedMesh;
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Used on both the engine and the coolant item. It has no per-item randomness, so every
        /// copy shrinks.
        /// </summary>
        public class SimpleResize : MonoBehaviour
        {


            public void Start()
            {
                // This sets the scale outright instead of multiplying it, so running Start again
                // still leaves 0.85 and not 0.7225. Any earlier scale on the object is replaced.
                base.gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            }
        }

        /// <summary>
        /// Same flow as DaciaScript, with lada2101prefab as the mesh source.
        /// </summary>
        public class lada2101script : MonoBehaviour
        {
            public float size;
            public Transform[] turbines;
            public MeshFilter[] hoodFilters;
            public MeshFilter[] prefabFilters;
            public partconditionscript condition;
            public int lastConditionState = 0;
            public int randomCh;

            public void Start()
            {
                tosaveitemscript tosave;
                if (base.gameObject.TryGetComponent(out tosave))
                {
                    System.Random rnd = new System.Random(tosave.idInSave * (mainscript.M.seed != 0 ? mainscript.M.seed : tosave.idInSave));
                    randomCh = rnd.Next(0, 3);

                    hoodFilters = base.gameObject.GetComponentsInChildren<MeshFilter>();
                    hoodFilters = Array.FindAll(hoodFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("ood"));

                    // The source filter list comes from lada2101prefab, which dbLoad loads from
                    // the bundle next to the other prefabs.
                    prefabFilters = hoods.lada2101prefab.GetComponentsInChildren<MeshFilter>();
                    prefabFilters = Array.FindAll(prefabFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("default"));

                    if (randomCh == 1)
                    {
                        for (int i = 0; i < hoodFilters.Length; i++)
                        {
                            hoodFilters[i].mesh = prefabFilters[0].mesh;
                            hoodFilters[i].sharedMesh = prefabFilters[0].sharedMesh;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other hood scripts, this one mixes the seed additively and rolls inline, so
        /// randomCh stays at its default of 0.
        /// </summary>
        public class lada2105script : MonoBehaviour
        {
            public float size;
            public Transform[] turbines;
            public MeshFilter[] hoodFilters;
            public MeshFilter[] prefabFilters;
            public partconditionscript condition;
            public int lastConditionState = 0;
            public int randomCh;

            public void Start()
            {
                tosaveitemscript tosave;
                if (base.gameObject.TryGetComponent(out tosave))
                {
                    var saveID = base.gameObject.GetComponent<tosaveitemscript>().idInSave;
                    // The seed is the save number plus the world seed plus two fixed offsets. For
                    // example, saveID 30 with seed 1000 gives 30 - 19 + 1000 - 2107 = -1096.
                    // System.Random uses the absolute value of a negative seed.
                    System.Random rnd = new System.Random(saveID - 19 + mainscript.M.seed - 2107);

                    hoodFilters = base.gameObject.GetComponentsInChildren<MeshFilter>();
                    hoodFilters = Array.FindAll(hoodFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("ood"));

                    prefabFilters = hoods.lada2105prefab.GetComponentsInChildren<MeshFilter>();
                    prefabFilters = Array.FindAll(prefabFilters, (MeshFilter partToCheck) => partToCheck.mesh.name.Contains("default"));

                    // Next(-1, 3) returns -1, 0, 1 or 2. Only 1 swaps the mesh, so about one item
                    // in four changes.
                    if (rnd.Next(-1, 3) == 1)
                    {
                        for (int i = 0; i < hoodFilters.Length; i++)
                        {
                            hoodFilters[i].mesh = prefabFilters[0].mesh;
                            hoodFilters[i].sharedMesh = prefabFilters[0].sharedMesh;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// dbLoad runs first, so the prefab statics and the template components exist before any
        /// saved item gets a component.
        /// </summary>
        public override void OnLoad()
        {
            dbLoad();
            // The save-data pass below runs only when mainscript.M.load is false.
            if (!mainscript.M.load)
            {
                // Null entries are skipped. Each remaining item is compared against every template
                // id, so one item picks up whichever components match its id.
                foreach (KeyValuePair<int, tosaveitemscript> keyValuePair in savedatascript.d.toSaveStuff)
                {
                    if (keyValuePair.Value != null)
                    {
                        // Matches by the template's tosaveitemscript id, not by object reference,
                        // so any item sharing that id gets the component.
                        if (keyValuePair.Value.id == itemdatabase.d.gcar04hood.GetComponent<tosaveitemscript>().id)
                        {
                            if (keyValuePair.Value.gameObject.GetComponent<DaciaScript>() == null)
                            {
                                keyValuePair.Value.gameObject.AddComponent<DaciaScript>();
                            }

                        }
                        if (keyValuePair.Value.id == itemdatabase.d.gcar06hood.GetComponent<tosaveitemscript>().id)
                        {
                            if (keyValuePair.Value.gameObject.GetComponent<GolfScript>() == null)
                            {
                                keyValuePair.Value.gameObject.AddComponent<GolfScript>();
                            }

                        }
                        if (keyValuePair.Value.id == itemdatabase.d.gcar02hood.GetComponent<tosaveitemscript>().id)
                        {
                            if (keyValuePair.Value.gameObject.GetComponent<lada2101script>() == null)
                            {
                                keyValuePair.Value.gameObject.AddComponent<lada2101script>();
                            }
                        }
                        if (keyValuePair.Value.id == itemdatabase.d.gcar05hood.GetComponent<tosaveitemscript>().id)
                        {
                            if (keyValuePair.Value.gameObject.GetComponent<lada2105script>() == null)
                            {
                                keyValuePair.Value.gameObject.AddComponent<lada2105script>();
                            }

                        }
                        // The engine and coolant checks share SimpleResize. The null check means
                        // an item that already has one is not given another.
                        if (keyValuePair.Value.id == itemdatabase.d.gcar07engine.GetComponent<tosaveitemscript>().id)
                        {
                            if (keyValuePair.Value.gameObject.GetComponent<SimpleResize>() == null)
                            {
                                keyValuePair.Value.gameObject.AddComponent<SimpleResize>();
                            }

                        }
                        if (keyValuePair.Value.id == itemdatabase.d.gcar07coolant.GetComponent<tosaveitemscript>().id)
                        {
                            if (keyValuePair.Value.gameObject.GetComponent<SimpleResize>() == null)
                            {
                                keyValuePair.Value.gameObject.AddComponent<SimpleResize>();
                            }

                        }

                    }
                }
            }

        }

        public override void OnGUI()
        { }
        public override void Update()
        { }
        public override void OnMenuLoad()
        { }
        public override bool LoadInMenu => false;

        /// <summary>
        /// Loads the bundle at most once per session, then makes sure each template object in
        /// itemdatabase carries its component. This step can run again without adding duplicates.
        /// </summary>
        public override void dbLoad()
        {
            #region Checks
            // DaciaHoodPrefab acts as the "already loaded" flag for the whole bundle, since all
            // the prefabs are loaded together inside this block.
            if (DaciaHoodPrefab == null)
            {
                AssetBundle Assets = LoadAssets.LoadBundle(this, "sabiassets");
                DaciaHoodPrefab = Assets.LoadAsset<GameObject>("DaciaHoodPrefab.prefab");
                DaciaHoodMesh = DaciaHoodPrefab != null ? DaciaHoodPrefab.GetComponent<MeshFilter>() : null;
                GolfHoodPrefab = Assets.LoadAsset<GameObject>("GolfHoodPrefab.prefab");
                GolfHoodMesh = GolfHoodPrefab.GetComponent<MeshFilter>();
                lada2101prefab = Assets.LoadAsset<GameObject>("Lada2101Prefab.prefab");
                lada2101filter = lada2101prefab.GetComponent<MeshFilter>();
                lada2105prefab = Assets.LoadAsset<GameObject>("Lada2105Prefab.prefab");
                lada2105filter = lada2105prefab.GetComponent<MeshFilter>();
                // Fallback for a missing Dacia prefab only. The loop overwrites the field each
                // pass, so it ends up holding the last GameObject in the bundle, or stays null if
                // there is none.
                if (DaciaHoodPrefab == null)
                {
                    GameObject[] objs = Assets.LoadAllAssets<GameObject>();
                    for (int i = 0; i < objs.Length; i++)
                    {
                        DaciaHoodPrefab = objs[i];
                    }
                }
                // Unload(false) frees the bundle itself but keeps the assets already loaded from
                // it, which the static fields still use.
                Assets.Unload(false);
            }
            // Attaching to the templates puts the component on the template objects themselves, so
            // copies made from them with Instantiate carry it as well.
            if (itemdatabase.d.gcar04hood.GetComponent<DaciaScript>() == null)
            {
                itemdatabase.d.gcar04hood.AddComponent<DaciaScript>();
            }
            if (itemdatabase.d.gcar06hood.GetComponent<GolfScript>() == null)
            {
                itemdatabase.d.gcar06hood.AddComponent<GolfScript>();
            }
            if (itemdatabase.d.gcar02hood.GetComponent<lada2101script>() == null)
            {
                itemdatabase.d.gcar02hood.AddComponent<lada2101script>();
            }
            if (itemdatabase.d.gcar05hood.GetComponent<lada2105script>() == null)
            {
                itemdatabase.d.gcar05hood.AddComponent<lada2105script>();
            }
            if (itemdatabase.d.gcar07engine.GetComponent<SimpleResize>() == null)
            {
                itemdatabase.d.gcar07engine.AddComponent<SimpleResize>();
            }
            if (itemdatabase.d.gcar07coolant.GetComponent<SimpleResize>() == null)
            {
                itemdatabase.d.gcar07coolant.AddComponent<SimpleResize>();
            }
            #endregion Checks
        }
        public override bool LoadInDB => true;
    }
}
