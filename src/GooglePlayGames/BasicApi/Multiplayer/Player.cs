namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Represents a player who is participating in a match.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Player"/> class.
        /// </summary>
        /// <param name="displayName">The player's display name.</param>
        /// <param name="playerId">The player's identifier.</param>
        /// <param name="avatarUrl">The url for the player's image.</param>
        internal Player(string displayName, string playerId, string avatarUrl)
        : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
