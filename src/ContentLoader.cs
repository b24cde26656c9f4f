/*
 * Loads every file in the app's persistent data folder as an asset bundle and hands each bundle's
 * ContentPack to the LevelManager. Awake registers the singleton and then starts one coroutine per
 * file. Each coroutine waits for its request, rejects bundles whose main asset is not a
 * ContentPack, and otherwise adds the pack. Instance only logs an error when no loader has awoken;
 * it does not create one.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ContentLoader : MonoBehaviour {
    #region Singleton

    private static ContentLoader instance;
    public static ContentLoader Instance {
        get {
            AssertExistence();
            return instance;
        }
    }

    private static void AssertExistence() {
        if (instance == null) {
            Debug.LogError("ContentLoader does not exist!");
        }
    }

    private void Awake() {
        if (instance != null) {
            Debug.LogError("Multiple ContentLoaders present in the scene!", this);
        }
        // The field is overwritten even after the duplicate error, so the last loader to wake
        // becomes the instance.
        instance = this;
        LoadDownloadedContentDir();
    }

    #endregion

    public void LoadDownloadedContentDir() {
        string[] paths = Directory.GetFiles(Application.persistentDataPath);
        foreach (string path in paths) {
            StartCoroutine(LoadContent("file://" + path));
        }
    }

    public IEnumerator LoadContent(string path) {
        WWW request = new WWW(path);
        yield return request;
        AssetBundle bundle = request.assetBundle;
        request.Dispose();

        ContentPack pack = bundle != null ? bundle.mainAsset as ContentPack : null;
        if (pack == null) {
            if (bundle != null) {
                // Passing true also unloads any objects already loaded from the rejected bundle.
                bundle.Unload(true);
            }
            Debug.LogError(string.Format("AssetBundle at path '{0}' does not contain a ContentPack as main asset!", path));
            yield break;
        }

        LevelManager.Instance.AddContent(pack);
    }
}
