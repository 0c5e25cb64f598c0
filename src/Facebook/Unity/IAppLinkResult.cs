using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Result of querying the app link that launched the app. Each field may be missing, so test
    /// for null before use. Extras holds any additional link values.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the url that was used to launch the app.  This can return null if no deferred applink is available.
        /// </summary>
        /// <value>The URL.</value>
        string Url { get; }

        /// <summary>
        /// Gets the target url of the app link if one exists.
        /// </summary>
        /// <value>The target URL.</value>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the ref field of the app link if one exists.
        /// </summary>
        /// <value>The ref.</value>
        string Ref { get; }

        /// <summary>
        /// Gets any extras that were passed in the app link if any exist.
        /// </summary>
        /// <value>The extras.</value>
        IDictionary<string, object> Extras { get; }
    }
}
