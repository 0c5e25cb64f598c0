/*
 * App request result carrying the request ID and the recipients it went to.
 */
using System.Collections.Generic;
namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }
}
