// Stand-in for the Google Play Games plugin's response status and event record
// (GooglePlayGames.BasicApi, GooglePlayGames.BasicApi.Events): the types the game's own Events API
// file (game/GooglePlayGames/BasicApi/Events/EventApi.cs) names. The stand-in has no events.
namespace GooglePlayGames.BasicApi
{
    /// <summary>How a Play Games call went; positive values are successes, negative ones failures.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>A Play Games event (a counter the game increments) as the server reports it.</summary>
    public interface IEvent
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        string ImageUrl { get; }
        ulong CurrentCount { get; }
    }
}
