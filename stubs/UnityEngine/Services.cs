// Stand-in for the Unity engine's Social API (UnityEngine.Social) and
// the UI Text component: progress reports are logged and answered with success.
using System;

namespace UnityEngine
{
    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: ReportProgress " + achievementID + " " + progress);
            if (callback != null) callback(true);
        }
    }
}

// Holds the namespace that a script names in a using directive; nothing of it is called.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
