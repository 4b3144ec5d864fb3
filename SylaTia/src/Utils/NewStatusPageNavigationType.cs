/*
 * The values sent as "type" in the new saying page's query.
 */
namespace SylaTia.Utils
{
    /// <summary>
    /// What the new saying page opens for.
    /// </summary>
    public enum NewStatusPageNavigationType : byte
    {
        EmptySaying = 0,
        Feedback = 1,
        Reply = 2,
        SelectPhotoToCamera = 3,
        SelectPhotoToShared = 5
    }

    /// <summary>
    /// Kinds of item the home screen opens the new saying page for.
    /// </summary>
    public enum TimelineItemType : byte
    {
        /// <summary>
        /// Opens the camera first.
        /// </summary>
        Photo = (byte)NewStatusPageNavigationType.SelectPhotoToCamera
    }
}
