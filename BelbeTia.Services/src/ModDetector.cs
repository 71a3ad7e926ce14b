/*
 * Scans a game's folders on disk and registers its mods, and each mod's maps, as installed child
 * services. The Create factory picks a detector from a method string, and only "file" gives a
 * detector. Detecting a game service walks each subdirectory of the data path that holds init.con.
 * For each one it reuses or creates a mod child, then calls Detect again, which collects the mod's
 * .rfa level archives as map children. Before a child is created, the code looks it up by name and
 * only adds it when that lookup finds nothing.
 */
using System;
using System.IO;
using BelbeTia.Core;

namespace BelbeTia.Services
{
/// <summary>
/// Summary description for ModDetector.
/// </summary>
public class ModDetector
{
    protected string modDetectMethod;
    protected string modDetectData;
    protected string[] modIDs;

    public ModDetector(string modDetectMethod, string modDetectData)
    {
        this.modDetectMethod = modDetectMethod;
        this.modDetectData = modDetectData;
        this.modIDs = null;
    }

    /// <summary>
    /// Returns null for any method other than "file", so callers must check the result before
    /// calling Detect.
    /// </summary>
    public static ModDetector Create(string modDetectMethod, string modDetectData)
    {
        if(modDetectMethod == "file")
            return new BField1942(modDetectMethod, modDetectData);
        return null;
    }

    // Detects the combination the service, since we don't know if it's a
    // game or a mod we have to go through possible ServiceTypes
    public virtual void Detect(Service svc)
    {
    }
}

/// <summary>
/// Summary description for BField1942.
/// </summary>
public class BField1942 : ModDetector
{
    public BField1942(string modDetectMethod, string modDetectData) : base(modDetectMethod, modDetectData)
    {
    }

    public override void Detect(Service svc)
    {
        switch(svc.ServiceType)
        {
        case ServiceType.Game:
            DetectMods((GameService)svc);
            break;
        case ServiceType.Mod:
            DetectMaps((ModService)svc);
            break;
        // Map services have nothing below them to detect, and any other service type throws.
        case ServiceType.Map:
            break;
        default:
            throw new System.ApplicationException("Unknown ServiceType");
        }
    }

    private void DetectMods(GameService svc)
    {
        base.Detect(svc);

        // modDetectData is a folder relative to the game's top path, e.g. top "C:\Game" with data
        // "Mods" scans "C:\Game\Mods".
        string modFiles = Path.Combine(svc.GetTopPath(), modDetectData);

        string[] dirs = Directory.GetDirectories(modFiles);
        foreach(string dir in dirs)
        {
            string directoryName = Path.GetFileName(dir);

            // String.Compare here is case-sensitive, so only a folder named exactly Desert_Combat
            // is skipped.
            if(String.Compare(directoryName, "Desert_Combat") == 0)
                continue;

            if(File.Exists(dir + "\\init.con"))
            {
                ModService ms = (ModService)svc.GetChild(directoryName);
                if(null == ms)
                {
                    ms = (ModService)Service.CreateService(ServiceType.Mod, directoryName.ToLower(), svc.ServiceManager);
                    svc.AddChild(ms);
                }
                // DetectMaps builds its levels path from FullFilePath, so it must be set before
                // the Detect call below.
                ms.FullFilePath = dir;
                ms.Installed = true;

                // detect maps
                Detect(ms);
            }
        }
    }

    private void DetectMaps(ModService mod)
    {
        MapService ms;

        string mapDir = mod.FullFilePath + "\\Archives\\bf1942\\levels";
        string mapName;
        // A mod without a levels folder has no maps.
        if(!Directory.Exists(mapDir))
            return;
        // Only .rfa files directly in the levels folder are found, not those in subfolders.
        string[] maps = Directory.GetFiles(mapDir, "*.rfa");

        foreach(string map in maps)
        {
            mapName = Path.GetFileName(map);
            // Drops the four-character ".rfa" extension, e.g. "berlin.rfa" becomes "berlin", which
            // is the name used for lookup.
            mapName = mapName.Remove(mapName.Length-4, 4);

            ms = (MapService)mod.GetChild(mapName);
            if(null == ms)
            {
                ms = (MapService)Service.CreateService(ServiceType.Map, mapName.ToLower(), mod.ServiceManager);
                mod.AddChild(ms);
            }

            ms.FullFilePath = map;
            ms.Installed = true;
        }
    }
}
}
