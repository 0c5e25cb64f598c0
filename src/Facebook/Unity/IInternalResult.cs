/*
 * Non-public result that adds a CallbackId string to the shared IResult members.
 */
namespace Facebook.Unity
{
    interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }
}
