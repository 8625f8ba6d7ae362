// The game's scenes, built in code as Unity's scene assets would hold them (the assets are not in the
// repository): the loading scene and the field scene.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneKit;

public static partial class Scenes
{
    public static void register()
    {
        SceneManager.sceneBuilders["loadingFirstSean"] = loading;
        SceneManager.sceneBuilders["fieldSean"] = field;
    }

    /// <summary>loadingFirstSean: its fade image and progress marks, and the assetLoader that lives on.</summary>
    static void loading()
    {
        GameObject canvas = make("Canvas", null, typeof(Canvas));
        add<loadingFirstSean>("loadingFirstSean", canvas.transform);
        arraySizes["loadingFirstSean.proglessSprite"] = 4;
        wire(canvas);
        GameObject assets = make("assetLoader", null, typeof(assetLoader));
        assets.tag = "assetLoader";
    }
}
