namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Where data should be loaded from.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Prefers cached data, falls back to the network.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Loads fresh data from the network only.
        /// </summary>
        ReadNetworkOnly = 1
    }

    /// <summary>
    /// A Gravity, used to describe layouts such as those of popups/overlay windows.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// Gravity constant corresponding to the top edge of a container.
        /// </summary>
        TOP = 48,

        /// <summary>
        /// Gravity constant corresponding to the bottom edge of a container.
        /// </summary>
        BOTTOM = 80,

        /// <summary>
        /// Gravity constant corresponding to the left edge of a container.
        /// </summary>
        LEFT = 3,

        /// <summary>
        /// Gravity constant corresponding to the right edge of a container.
        /// </summary>
        RIGHT = 5,

        /// <summary>
        /// Gravity constant corresponding to the center of a container, relative to the horizontal plane.
        /// </summary>
        CENTER_HORIZONTAL = 1
    }

    /// <summary>
    /// Specifies which leaderboard collection should be used for loading data or updating scores.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// The social leaderboard makes scores visibile to only user friends and is only visibile to users who have allowed
        /// sharing of social data.
        /// </summary>
        Social = 2,

        /// <summary>
        /// The public leaderboard shows all scores.
        /// </summary>
        Public = 1
    }

    /// <summary>
    /// Specifies which scores should be returned when loading data for leaderboards.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        ///  Returned scores will be the highest scores for this leaderboard.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Returned scores will be in the vicinity of the player's score.
        /// </summary>
        PlayerCentered = 2
    }

    /// <summary>
    /// Specifies a time frame for which to load scores for a leaderboard.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// The time frame of a single day.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// The time frame of a single week.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// Scores for all time.
        /// </summary>
        AllTime = 3
    }

    /// <summary>
    /// The file handling capabilities based on a platform.
    /// </summary>
    /// <remarks>For now, only Android runs in stream mode in order to support
    /// streaming images, audio to youtube etc.</remarks>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// The video capture mode is in an unknown state.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// The video capture mode where video is captured to a file.
        /// </summary>
        File = 0,

        /// <summary>
        /// The video capture mode is where captured video is encoded in realtime.
        /// </summary>
        Stream = 1
    }

    /// <summary>
    /// State of Video capture overlay setting.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// The state of the Video Capture Overlay is unknown.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// The state of the Video Capture Overlay is shown.
        /// </summary>
        Shown = 1,

        /// <summary>
        /// Video is recording, the overlay is in the shown state.
        /// </summary>
        Started = 2,

        /// <summary>
        /// The user clicked the capture button stopping the recording.
        /// </summary>
        Stopped = 3,

        /// <summary>
        /// The user closed the overlay before any recording (file mode only).
        /// </summary>
        Dismissed = 4
    }

    /// <summary>
    /// Potential quality levels to start the stream with.
    /// </summary>
    /// <remarks>The framework will determine the actual quality level to use based
    /// on resources and settings. These parameters are starting points that may
    /// be adjusted up or down based on network/device availability.</remarks>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// The video quality level is unknown.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// If the devices supports it, capture video in SD(480 by 320).
        /// </summary>
        SD = 0,

        /// <summary>
        /// If the devices supports it, capture video in HD(720 by 1280).
        /// </summary>
        HD = 1,

        /// <summary>
        /// If the devices supports it, capture video at extra high definition - (1080 by 1920).
        /// </summary>
        XHD = 2,

        /// <summary>
        /// If the devices supports it, capture video at full HD (4044 by 2160).
        /// </summary>
        FullHD = 3
    }
}
