/*
 * How HttpHelper sends parameters: query, form body, or multipart.
 */
namespace SylaTia.Utils
{
    public enum HttpMethod
    {
        Get,
        Post,
        Delete,
        PostMultiPart
    }
}
