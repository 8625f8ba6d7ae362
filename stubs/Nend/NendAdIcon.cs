// Stand-in for nend's Unity plugin (NendUnityPlugin.AD.NendAdIcon): the component of the icon ad prefab.
// Its icons load when it starts (loading succeeds, a frame later); they stay off screen until Show (the game
// keeps them away before level 2); Show and Hide record whether they are visible and write it to the log.
// Not nend's code.
using UnityEngine;

namespace NendUnityPlugin.AD
{
    public class NendAdIcon : MonoBehaviour
    {
        /// <summary>Whether the icons are on screen.</summary>
        public bool isVisible { get; private set; }

        void Start()
        {
            EngineHost.log("nend: icon ad " + name + " loading");
            EngineHost.post(() =>
            {
                if (this == null) return;
                EngineHost.log("nend: icon ad " + name + " loaded" + (isVisible ? ", shown" : ", hidden"));
            });
        }

        public void Show()
        {
            isVisible = true;
            EngineHost.log("nend: icon ad " + name + " shown");
        }

        public void Hide()
        {
            isVisible = false;
            EngineHost.log("nend: icon ad " + name + " hidden");
        }
    }
}
