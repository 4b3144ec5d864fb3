/*
 * Fetches album metadata, pages of album photos and single photos from the photo API with GET
 * requests. It deserializes each JSON reply and hands the object to the caller's callback. Every
 * request is asynchronous, and results arrive only through the callbacks.
 */
using System;
using SylaTia.Models;
using SylaTia.Utils;

namespace SylaTia.Services
{
    public class PhotoServices
    {
        /// <summary>
        /// Page size sent as max-results in the album photos URL. The constructor fixes it at 20.
        /// </summary>
        public int MaxResult { get;private set;}

        public PhotoServices()
        {
            MaxResult = 20;
        }

        /// <summary>
        /// On success the callback gets the album and a null message. On a request error it gets
        /// null and the error message.
        /// </summary>
        public void LoadAlbum(ulong albumId, Action<Album,string> callback)
        {
            string url = string.Format(GarmeliaAPI.Album, albumId);
            var client = HttpHelper.CreateHttpRequest(url, HttpMethod.Get);
            client.BeginRequest((sender, args) =>
            {
                if (args.Error == null)
                {
                    var result = JsonSerializerHelper.Deserialize<Album>(args.Result);
                    if (callback != null)
                    {
                        callback(result, null);
                    }
                }
                else
                {
                    callback(null, args.Error.Message);
                }
                
            });
        }

        /// <summary>
        /// With startIndex 0 the URL asks for start-index 1. A caller paging by MaxResult passes 20
        /// next and gets start-index 21. On a request error the callback is not called at all.
        /// </summary>
        public void LoadAlbumPhotos(ulong albumId, int startIndex, Action<AlbumPhotos> callback)
        {
            //the code will miss the first record...
            //so add 1 to it
            startIndex += 1;

            string url = string.Format(GarmeliaAPI.AlbumPhotos,
                albumId, MaxResult, startIndex);
            var client = HttpHelper.CreateHttpRequest(url, HttpMethod.Get);
            client.BeginRequest((sender, args) =>
            {
                if (args.Error == null)
                {
                    var result = JsonSerializerHelper.Deserialize<AlbumPhotos>(args.Result);
                    if (callback != null)
                    {
                        callback(result);
                    }
                }
            });
        }

        /// <summary>
        /// Same success and error contract as LoadAlbum, for one photo.
        /// </summary>
        public void LoadPhoto(ulong photoId, Action<Photo,string> callback)
        {
            string url = string.Format(GarmeliaAPI.Photo, photoId);
            var client = HttpHelper.CreateHttpRequest(url, HttpMethod.Get);
            client.BeginRequest((sender, args) =>
            {
                if (args.Error == null)
                {
                    var result = JsonSerializerHelper.Deserialize<Photo>(args.Result);
                    if (callback != null)
                    {
                        callback(result,null);
                    }
                }
                else
                {
                    callback(null,args.Error.Message);
                }
            });
      
        }
    }
}
