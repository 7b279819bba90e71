namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Common types utilities.
    /// </summary>
    public class CommonTypesUtil
    {
        /// <summary>
        /// Returns if the ResponseStatus is success or failure.
        /// </summary>
        /// <param name="status">response status.</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive status values count as success. Zero and negative values mean failure.
            return (int)status > 0;
        }
    }
}
