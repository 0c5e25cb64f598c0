/*
 * Graph call result offering a list form and a Texture2D beside the shared IResult members.
 */
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
        IList<object> ResultList { get; }

        UnityEngine.Texture2D Texture { get; }
    }
}
