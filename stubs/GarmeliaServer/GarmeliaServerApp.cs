// Stands in for the Garmelia API: builds the web app and maps every route the client calls.
// Each request is handled under one lock on the store, so the state needs no other guarding.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GarmeliaServer;

public static class GarmeliaServerApp
{
    private static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>
    /// A built, not started, app with fresh state from seed.json, which is looked for beside this
    /// assembly (also when another project references this one).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        string folder = Path.GetDirectoryName(typeof(GarmeliaServerApp).Assembly.Location) ?? AppContext.BaseDirectory;
        string seed = Path.Combine(folder, "seed.json");
        if (!File.Exists(seed)) seed = Path.Combine(AppContext.BaseDirectory, "seed.json");
        var store = Store.Load(seed);

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = folder,
            ApplicationName = typeof(GarmeliaServerApp).Assembly.GetName().Name,
        });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();

        void Map(string method, string pattern, Func<Api, JsonNode?> handler) =>
            app.MapMethods(pattern, [method], async (HttpContext http) =>
            {
                var form = http.Request.HasFormContentType ? await http.Request.ReadFormAsync() : null;
                int status = 200;
                JsonNode? body;
                lock (store)
                {
                    try
                    {
                        var api = new Api(store, http, form);
                        if (pattern.StartsWith("/shuo/", StringComparison.Ordinal)) api.Authenticate();
                        body = handler(api);
                    }
                    catch (ApiError e)
                    {
                        status = e.Status;
                        body = new JsonObject { ["code"] = e.Status, ["msg"] = e.Message, ["request"] = $"{http.Request.Method} {http.Request.Path}" };
                    }
                }
                return Results.Text((body ?? new JsonObject()).ToJsonString(JsonOut), "application/json; charset=utf-8", statusCode: status);
            });

        Map("POST", "/service/auth2/token", api => api.SignIn());

        Map("GET", "/shuo/statuses/home_timeline", api => api.HomeTimeline());
        Map("GET", "/shuo/statuses/user_timeline/{id}", api => api.UserTimeline());
        Map("POST", "/shuo/statuses/", api => api.PostStatus());
        Map("GET", "/shuo/statuses/{id}", api => api.GetStatus());
        Map("DELETE", "/shuo/statuses/{id}", api => api.DeleteStatus());
        Map("POST", "/shuo/statuses/{id}/reshare", api => api.Reshare());
        Map("POST", "/shuo/statuses/{id}/like", api => api.Like(true));
        Map("DELETE", "/shuo/statuses/{id}/like", api => api.Like(false));
        Map("POST", "/shuo/statuses/{id}/comments", api => api.PostComment());
        Map("DELETE", "/shuo/statuses/comment/{id}", api => api.DeleteComment());

        Map("GET", "/shuo/users/{id}", api => api.GetUser());
        Map("GET", "/shuo/users/{id}/following", api => api.FollowList(followers: false));
        Map("GET", "/shuo/users/{id}/followers", api => api.FollowList(followers: true));
        Map("POST", "/shuo/friendships/create", api => api.Follow(true));
        Map("POST", "/shuo/friendships/destroy", api => api.Follow(false));
        Map("GET", "/shuo/in/followings", api => api.InFollowings());

        Map("GET", "/shuo/mentions/", api => api.GetMentions());
        Map("GET", "/shuo/notifications/", api => api.GetNotifications());
        Map("POST", "/shuo/notifications/", api => api.DeleteNotifications());
        Map("GET", "/shuo/notifications/stats", api => api.Stats());

        Map("GET", "/album/{id}", api => api.GetAlbum());
        Map("GET", "/album/{id}/photos", api => api.GetAlbumPhotos());
        Map("GET", "/photo/{id}", api => api.GetPhoto());

        app.MapGet("/media/{id}.jpg", (ulong id) =>
        {
            lock (store)
                return store.Photos.TryGetValue(id, out var p) ? Results.Bytes(p.Bytes, "image/jpeg") : Results.NotFound();
        });
        return app;
    }
}
