/*
 * Fetches a member by ID and adds a base64-encoded picture, given MugshotConfig settings.
 */
namespace ClientMugshot.BL
{
    public interface IMWSHelper
    {
        string GetMemberById(string memberID, MugshotConfig config);
        void AddMemberPicture(string memberID, string base64EncodedImage, MugshotConfig config);

    }
}
