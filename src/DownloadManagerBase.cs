/*
 * Shared lookup and URL-building helpers for the download managers. A static table gives each
 * scene a lowercase identifier and the batch, 'forest' or 'winter', that holds it. The static
 * lookups scan that table by case-insensitive scene name. A download URL is the bundle host,
 * switched to its low folder on small screens, followed by a platform-specific prefix and the
 * batch name plus '.zip'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

public class DownloadManagerBase : MonoBehaviour
{

    [HideInInspector]
    public string assetsServerUri = AssetBundleBase.bundleHost;

    /// <summary>
    /// Columns are scene name, lowercase identifier and batch. The three screens and Level01 to
    /// Level06 are in forest; Level07 to Level13 are in winter.
    /// </summary>
    [HideInInspector]
    public static string[][] sceneLevels = new string[][] 
    { 
        new string[] { "MainScreen" , "mainscreen"  	, "forest"},
		new string[] { "LevelScreen" , "levelscreen"	, "forest"},
		new string[] { "GameScreen" , "gamescreen"  	, "forest"},
        new string[] { "Level01"        , "level01scene"    , "forest"},
        new string[] { "Level02"        , "level02scene"    , "forest"},
        new string[] { "Level03"        , "level03scene"    , "forest"},
        new string[] { "Level04"        , "level04scene"    , "forest"},
        new string[] { "Level05"        , "level05scene"    , "forest"},
        new string[] { "Level06"        , "level06scene"    , "forest"},
        new string[] { "Level07"        , "level07scene"    , "winter"},
        new string[] { "Level08"        , "level08scene"    , "winter"},
        new string[] { "Level09"        , "level09scene"    , "winter"},
        new string[] { "Level10"        , "level10scene"    , "winter"},
        new string[] { "Level11"        , "level11scene"    , "winter"},
        new string[] { "Level12"        , "level12scene"    , "winter"},
        new string[] { "Level13"        , "level13scene"    , "winter"}
    };

    /// <summary>
    /// Set per instance when the component is created. The platform name is lowercased, so this
    /// part of every file name is lowercase whatever Utility returns.
    /// </summary>
    [HideInInspector]
    public string filePrefix = "mommygoose." + Utility.GetPlatformName().ToLower() + ".";

    /// <summary>
    /// Returns the third column of the first row whose scene name matches case-insensitively, or
    /// null when none does. GetLevelBundleName runs the same scan and returns the second column.
    /// </summary>
    public static string GetLevelBatchName(string levelName)
    {
        string batchName = null;
        foreach (string[] tempLevel in sceneLevels)
        {
            if (tempLevel[0].ToLower().Equals(levelName.ToLower())) 
            {
                batchName = tempLevel[2];
                break;
            }
        }
        
        return batchName;
    }

    public static string GetLevelBundleName(string levelName)
    {
        string bundleName = null;
        foreach (string[] tempLevel in sceneLevels)
        {
            if (tempLevel[0].ToLower().Equals(levelName.ToLower())) 
            {
                bundleName = tempLevel[1];
                break;
            }
        }
        
        return bundleName;
    }

    /// <summary>
    /// Only 'forest' and 'winter' produce a file name; any other batch, or an unknown level, gives
    /// an empty string.
    /// </summary>
    public string GetLevelDownloadUri(string levelName)
    {
        string batchName = GetLevelBatchName(levelName);
        string downloadUri = string.Empty;
        if (batchName == "forest")
        {
            downloadUri = filePrefix + "forest.zip";
        } else if (batchName == "winter")
        {
            downloadUri = filePrefix + "winter.zip";
        }

        return downloadUri;
    }

    /// <summary>
    /// A screen under 600 pixels in either dimension gets every '/high/' replaced. A 1280 by 540
    /// screen gets '/low/'; a 1280 by 720 screen keeps '/high/'.
    /// </summary>
    public string UpdateUriBaseOnResulotion(string serverUri)
	{
		if (Screen.width < 600 || Screen.height < 600)
		{
			return serverUri.Replace("/high/", "/low/");
		}
		return serverUri;
	}
	
	public string GetLevelDownloadUrl(string levelName)
    {   
        return UpdateUriBaseOnResulotion(assetsServerUri) + GetLevelDownloadUri(levelName);
    }

	
    public string GetBatchDownloadUri(string batchName)
    {
        return filePrefix + batchName + ".zip";
    }

    public string GetBatchDownloadUrl(string batchName)
    {
        return UpdateUriBaseOnResulotion(assetsServerUri) + GetBatchDownloadUri(batchName);
    }

    /// <summary>
    /// Collects the scene names whose batch column equals the lowercased argument. 'all', in any
    /// case, returns all sixteen names.
    /// </summary>
    public string[] GetBatchLevels(string batchName)
    {
        List<string> levelsChecked = new List<string>();
        foreach(string[] tempLevel in sceneLevels)
        {
            if (tempLevel[2].Equals(batchName.ToLower()) || batchName.ToLower().Equals("all")) 
            {
                levelsChecked.Add(tempLevel[0]);
            }
        }
        return levelsChecked.ToArray();
    }
	
	/// <summary>
	/// Expected size in megabytes for the loader's progress text, using the same screen test as the
	/// URL switch. Small screens get 28 for forest and 5 for any other batch; larger screens get 35
	/// and 12. Both branches overwrite the initial 40.
	/// </summary>
	public float GetDownloadSize(string batchName)
	{
        float downloadSize = 40f;
        if (batchName.Equals("forest"))
		{
			downloadSize = (Screen.width < 600 || Screen.height < 600) ? 28f : 35f;
		}
		else
		{
			downloadSize = (Screen.width < 600 || Screen.height < 600) ? 5f : 12f;
		}
		
		return downloadSize;
	}
	
} // class
