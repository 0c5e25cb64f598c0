/*
 * Login result; LoginHandler.AuthCallback gets one but reads the token from
 * AccessToken.CurrentAccessToken.
 */
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
