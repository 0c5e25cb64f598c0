namespace Facebook.Unity
{
    /// <summary>
    /// Result of sharing. Whether PostId is filled depends on the ShareDialogMode used.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Returns a string which includes the postID set by the mobile FB application.  Please note this
        /// value is only returned when using the native share sheet.  The web/feed sharing do not return
        /// a matching value.
        /// </summary>
        string PostId { get; }
    }
}
