/*
 * Result of a token refresh, adding an AccessToken to the shared IResult members.
 */
namespace Facebook.Unity
{
    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
