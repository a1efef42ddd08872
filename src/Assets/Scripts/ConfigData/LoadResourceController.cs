/*
 * Part of a singleton that loads assets from Resources by folder and file name, with a
 * string-keyed object cache declared here.
 */
using Controller.LoadData;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class LoadResourceController : Singleton<LoadResourceController>
{
    static T TryToLoad<T>(string path, string fileName) where T : Object
    {
        return Resources.Load<T>(Path.Combine(path, fileName));
    }

    public AudioClip LoadAudioClip(SoundType soundType)
    {
        // The enum member's name is passed as the file name inside the sound folder.
        return Load<AudioClip>(ResourcesFolderPath.SoundFolder, soundType.ToString());
    }

    #region Cache
    Dictionary<string, Object> _resourceCache = new Dictionary<string, Object>();
    #endregion Cache

}
