/*
 * HTTP verbs a request may use; LoginHandler's graph call sends GET.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }
}
