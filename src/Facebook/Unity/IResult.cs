using System.Collections.Generic;
namespace Facebook.Unity
{
    /// <summary>
    /// Common to every SDK result. ResultDictionary is the parsed form of RawResult, so fields can
    /// be read either way. Check Cancelled and Error before trusting the data.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets the error message if there was an error.
        /// </summary>
        /// <value>The error.</value>
        string Error { get; }

        /// <summary>
        /// Gets the dictionary representing the JSON encoded result string.
        /// </summary>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw, unencoded result string.
        /// Prefer the <see cref="Facebook.Unity.IResult.ResultDictionary"/> if
        /// access to fields is needed.
        /// </summary>
        /// <value>The raw JSON result string.</value>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating whether the result was cancelled.
        /// </summary>
        /// <value><c>true</c> if cancelled; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// Canceled != Error.  Cancelled shows the user stopped something,
        /// whereas Error tells you there was a server or other side problem.
        /// This also will not be set on results related to determining the
        /// state of something (i.e. GetCatalog)
        /// </remarks>
        bool Cancelled { get; }
    }
}
