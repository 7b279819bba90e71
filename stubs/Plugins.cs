// Stand-ins for the packages and plugins that the scripts use beside the engine (not on these machines):
// Unity UI, TextMeshPro, the Ads and SceneManagement namespaces, and the Google Play Games types.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}

// GameManager only names these namespaces: ads are not rebuilt.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement { }
}

namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        public readonly string displayName, playerId, avatarUrl;

        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            this.displayName = displayName;
            this.playerId = playerId;
            this.avatarUrl = avatarUrl;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>Positive values are successes, zero and below failures.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        Failure = 0,
        Error = -1,
    }
}
