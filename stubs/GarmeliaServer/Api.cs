// Stands in for the Garmelia API: one request's handling. It reads the parameters, changes the
// store and writes the JSON the client reads, as seen by the signed-in user (Me).
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace GarmeliaServer;

public sealed class Api(Store store, HttpContext http, IFormCollection? form)
{
    private ulong m_Me;
    private string Base => $"{http.Request.Scheme}://{http.Request.Host}";
    private UserRec Me => store.Users[m_Me];

    #region request
    /// <summary>Takes the user of a "Bearer" token this server issued, else fails with 401.</summary>
    public void Authenticate()
    {
        string header = http.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
            || !store.Tokens.TryGetValue(header[7..].Trim(), out m_Me))
            throw new ApiError(401, "invalid_access_token");
    }

    /// <summary>A parameter from the form body, else from the query string.</summary>
    private string? Param(string name) =>
        form != null && form.TryGetValue(name, out var f) ? f.ToString()
        : http.Request.Query.TryGetValue(name, out var q) ? q.ToString() : null;

    private ulong Number(string name, ulong fallback)
    {
        string? value = Param(name);
        if (string.IsNullOrEmpty(value)) return fallback;
        return ulong.TryParse(value, out var n) ? n : throw new ApiError(400, "invalid_parameter: " + name);
    }

    private int Count(string name = "count") => (int)Math.Clamp(Number(name, 20), 1, 200);

    private string RouteId => http.Request.RouteValues["id"]?.ToString() ?? "";

    private ulong RouteNumber => ulong.TryParse(RouteId, out var n) ? n : 0;

    private StatusRec RouteStatus => store.LiveStatus(RouteNumber) ?? throw new ApiError(404, "status_not_found");

    private UserRec RouteUser => store.FindUser(RouteId) ?? throw new ApiError(404, "user_not_found");

    private static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    private static string Iso(DateTime t) => new DateTimeOffset(t).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

    private static JsonArray List(IEnumerable<JsonNode?> items) => new(items.ToArray());
    #endregion

    #region rendering
    private JsonObject User(UserRec u) => new()
    {
        ["id"] = u.Id, ["uid"] = u.Uid, ["screen_name"] = u.ScreenName, ["city"] = u.City, ["location"] = u.Location,
        ["description"] = u.Description, ["created_at"] = Time(u.CreatedAt),
        ["small_avatar"] = u.SmallAvatar, ["large_avatar"] = u.LargeAvatar, ["icon_avatar"] = u.IconAvatar,
        ["url"] = $"{Base}/people/{u.Uid}/",
        ["followers_count"] = store.Follows.Count(f => f.To == u.Id),
        ["following_count"] = store.Follows.Count(f => f.From == u.Id),
        ["statuses_count"] = store.Statuses.Values.Count(s => s.UserId == u.Id && !store.IsGone(s)),
        ["following"] = store.IsFollowing(m_Me, u.Id),
    };

    private JsonObject Status(StatusRec s)
    {
        var rich = store.Rich(s.Text);
        var o = new JsonObject
        {
            ["id"] = s.Id, ["created_at"] = Time(s.CreatedAt), ["text"] = rich.Escaped, ["user"] = User(store.Users[s.UserId]),
            ["category"] = s.Category, ["type"] = s.Category, ["liked"] = s.Likes.Contains(m_Me),
            ["reshare_id"] = store.LiveReshares(s.Id).FirstOrDefault(r => r.UserId == m_Me)?.Id ?? 0,
            ["like_count"] = s.Likes.Count, ["reshared_count"] = store.LiveReshares(s.Id).Count(),
            ["comments_count"] = store.LiveComments(s.Id).Count(),
            ["source"] = new JsonObject { ["title"] = "SylaTia", ["href"] = Base + "/" },
            ["attachments"] = Attachments(s), ["entities"] = rich.Entities,
        };
        if (s.ResharedId != 0) o["reshared_status"] = Status(store.Statuses[s.ResharedId]);
        return o;
    }

    private string MediaUrl(PhotoRec p) => $"{Base}/media/{p.Id}.jpg";

    private string PhotoPage(PhotoRec p) => $"{Base}/photos/photo/{p.Id}/";

    /// <summary>One image attachment for a photo status, else none.</summary>
    private JsonArray Attachments(StatusRec s)
    {
        if (s.PhotoId == 0) return new JsonArray();
        var p = store.Photos[s.PhotoId];
        JsonArray Size() => new(p.Width, p.Height);
        var media = new JsonObject
        {
            ["type"] = "image", ["src"] = MediaUrl(p), ["original_src"] = MediaUrl(p), ["href"] = PhotoPage(p),
            ["sizes"] = new JsonObject { ["small"] = Size(), ["median"] = Size(), ["raw"] = Size() },
        };
        return new JsonArray(new JsonObject
        {
            ["type"] = "image", ["title"] = "", ["description"] = "", ["caption"] = "",
            ["href"] = PhotoPage(p), ["expaned_href"] = PhotoPage(p), ["media"] = new JsonArray(media),
        });
    }

    private JsonObject Comment(CommentRec c)
    {
        var rich = store.Rich(c.Text);
        return new JsonObject
        {
            ["id"] = c.Id, ["created_at"] = Time(c.CreatedAt), ["text"] = rich.Escaped, ["user"] = User(store.Users[c.UserId]),
            ["source"] = "SylaTia", ["entities"] = rich.Entities,
        };
    }

    private static JsonObject T(string value) => new() { ["$t"] = value };

    private static JsonObject Link(string rel, string href) => new() { ["@rel"] = rel, ["@href"] = href };

    private static JsonObject Attribute(string name, object value) => new() { ["@name"] = name, ["$t"] = value.ToString() };

    private JsonObject Author(UserRec u) => new()
    {
        ["name"] = T(u.ScreenName), ["uri"] = T($"{Base}/people/{u.Id}"),
        ["link"] = new JsonArray(Link("alternate", $"{Base}/people/{u.Uid}/"), Link("icon", u.IconAvatar)),
    };

    private JsonObject Album(AlbumRec a)
    {
        var owner = store.Users[a.UserId];
        string icon = a.Photos.Count > 0 ? MediaUrl(store.Photos[a.Photos[0]]) : owner.IconAvatar;
        return new JsonObject
        {
            ["id"] = T($"{Base}/album/{a.Id}"), ["title"] = T(a.Title), ["author"] = Author(owner),
            ["link"] = new JsonArray(Link("alternate", $"{Base}/photos/album/{a.Id}/"), Link("icon", icon)),
            ["published"] = T(Iso(a.CreatedAt)), ["updated"] = T(Iso(a.Updated)), ["content"] = T(""),
            ["db:attribute"] = new JsonArray(Attribute("size", a.Photos.Count), Attribute("recs_count", 0)),
        };
    }

    private JsonObject Photo(PhotoRec p)
    {
        var album = store.Albums[p.AlbumId];
        int position = album.Photos.IndexOf(p.Id);
        var attributes = new JsonArray(Attribute("album", album.Id), Attribute("album_title", album.Title));
        if (position > 0) attributes.Add(Attribute("prev_photo", album.Photos[position - 1]));
        if (position < album.Photos.Count - 1) attributes.Add(Attribute("next_photo", album.Photos[position + 1]));
        attributes.Add(Attribute("position", position));
        return new JsonObject
        {
            ["id"] = T($"{Base}/photo/{p.Id}"), ["title"] = T(p.Text), ["author"] = Author(store.Users[album.UserId]),
            ["link"] = new JsonArray(Link("alternate", PhotoPage(p)), Link("icon", MediaUrl(p)), Link("image", MediaUrl(p))),
            ["published"] = T(Iso(p.CreatedAt)), ["updated"] = T(Iso(p.CreatedAt)), ["content"] = T(p.Text),
            ["db:attribute"] = attributes,
        };
    }
    #endregion

    #region sign-in and statuses
    public JsonNode SignIn()
    {
        string? username = Param("username"), password = Param("password");
        if (string.IsNullOrEmpty(username)) throw new ApiError(400, "required_parameter_is_missing: username");
        if (string.IsNullOrEmpty(password)) throw new ApiError(400, "required_parameter_is_missing: password");
        var user = store.FindUser(username, byScreenName: true);
        if (user == null || user.Password != password) throw new ApiError(400, "username_password_mismatch");
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        store.Tokens[token] = user.Id;
        return new JsonObject
        {
            ["access_token"] = token, ["expires_in"] = 604800,
            ["refresh_token"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
            ["garmelia_user_id"] = user.Id,
        };
    }

    /// <summary>Newest first: ids above since_id and below until_id, at most count.</summary>
    private JsonArray Timeline(Func<StatusRec, bool> keep)
    {
        ulong since = Number("since_id", 0), until = Number("until_id", ulong.MaxValue);
        return List(store.Statuses.Values
            .Where(s => !store.IsGone(s) && s.Id > since && s.Id < until && keep(s))
            .OrderByDescending(s => s.Id).Take(Count()).Select(Status));
    }

    public JsonNode HomeTimeline()
    {
        string category = Param("category") ?? "";
        return Timeline(s => (s.UserId == m_Me || store.IsFollowing(m_Me, s.UserId)) && (category == "" || s.Category == category));
    }

    public JsonNode UserTimeline()
    {
        var user = RouteUser;
        return Timeline(s => s.UserId == user.Id);
    }

    /// <summary>Text, an image (file part "image"), or both; an image makes a photo status.</summary>
    public JsonNode PostStatus()
    {
        string text = (Param("text") ?? "").Trim();
        var image = form?.Files.GetFile("image");
        if (image is { Length: 0 }) image = null;
        if (text.Length == 0 && image == null) throw new ApiError(400, "required_parameter_is_missing: text");
        var status = store.AddStatus(m_Me, text, image == null ? "text" : "photo", 0);
        if (image != null)
        {
            using var buffer = new MemoryStream();
            image.CopyTo(buffer);
            status.PhotoId = store.AddPhoto(Me, buffer.ToArray(), text).Id;
        }
        return Status(status);
    }

    /// <summary>With pack=true the status, its comments, likers and resharers; else the status.</summary>
    public JsonNode GetStatus()
    {
        var s = RouteStatus;
        if (Param("pack") != "true") return Status(s);
        return new JsonObject
        {
            ["status"] = Status(s),
            ["comments"] = List(store.LiveComments(s.Id).Select(Comment)),
            ["like_users"] = List(s.Likes.Select(id => User(store.Users[id]))),
            ["reshare_users"] = List(store.LiveReshares(s.Id).Select(r => User(store.Users[r.UserId]))),
        };
    }

    public JsonNode DeleteStatus()
    {
        var s = RouteStatus;
        if (s.UserId != m_Me) throw new ApiError(403, "not_the_author");
        var deleted = Status(s);
        s.Deleted = true;
        return deleted;
    }

    /// <summary>A reshare of a reshare reshares the original; resharing again returns the first one.</summary>
    public JsonNode Reshare()
    {
        var original = RouteStatus;
        if (original.ResharedId != 0) original = store.Statuses[original.ResharedId];
        var reshare = store.LiveReshares(original.Id).FirstOrDefault(r => r.UserId == m_Me);
        if (reshare == null)
        {
            reshare = store.AddStatus(m_Me, "", "reshare", original.Id);
            store.Notify(original, m_Me, "reshare");
        }
        return Status(reshare);
    }

    public JsonNode Like(bool like)
    {
        var s = RouteStatus;
        if (like && !s.Likes.Contains(m_Me))
        {
            s.Likes.Add(m_Me);
            store.Notify(s, m_Me, "like");
        }
        else if (!like && s.Likes.Remove(m_Me))
        {
            foreach (var n in store.Notifications.Where(n => n.Type == "like" && n.StatusId == s.Id && n.ActorId == m_Me))
                n.Deleted = true;
        }
        return Status(s);
    }

    public JsonNode PostComment()
    {
        var s = RouteStatus;
        string text = (Param("text") ?? "").Trim();
        if (text.Length == 0) throw new ApiError(400, "required_parameter_is_missing: text");
        return Comment(store.AddComment(s, m_Me, text));
    }

    /// <summary>By the comment's author or the status's author.</summary>
    public JsonNode DeleteComment()
    {
        if (!store.Comments.TryGetValue(RouteNumber, out var c) || c.Deleted || store.LiveStatus(c.StatusId) is not { } s)
            throw new ApiError(404, "comment_not_found");
        if (c.UserId != m_Me && s.UserId != m_Me) throw new ApiError(403, "not_the_author");
        var deleted = Comment(c);
        c.Deleted = true;
        foreach (var n in store.Notifications.Where(n => n.CommentId == c.Id)) n.Deleted = true;
        return deleted;
    }
    #endregion

    #region people
    public JsonNode GetUser() => User(RouteUser);

    /// <summary>Newest first, page from 1; listing one's own followers clears the new-follower count.</summary>
    public JsonNode FollowList(bool followers)
    {
        var user = RouteUser;
        int count = Count(), page = (int)Math.Max(Number("page", 1), 1);
        var ids = followers
            ? store.Follows.Where(f => f.To == user.Id).Select(f => f.From)
            : store.Follows.Where(f => f.From == user.Id).Select(f => f.To);
        if (followers && user.Id == m_Me) user.NewFollowers.Clear();
        return List(ids.Reverse().Skip((page - 1) * count).Take(count).Select(id => User(store.Users[id])));
    }

    public JsonNode Follow(bool follow)
    {
        var target = store.FindUser(Param("user_id")) ?? throw new ApiError(404, "user_not_found");
        if (target.Id == m_Me) throw new ApiError(400, "cannot_follow_yourself");
        if (follow && !store.IsFollowing(m_Me, target.Id))
        {
            store.Follows.Add((m_Me, target.Id));
            target.NewFollowers.Add(m_Me);
        }
        else if (!follow)
        {
            store.Follows.Remove((m_Me, target.Id));
            target.NewFollowers.Remove(m_Me);
        }
        return User(target);
    }

    public JsonNode InFollowings() => List(store.Follows.Where(f => f.From == m_Me).Select(f => store.Users[f.To])
        .Select(u => new JsonObject { ["username"] = u.ScreenName, ["pinyin"] = u.Pinyin, ["avatar"] = u.SmallAvatar, ["uid"] = u.Uid }));
    #endregion

    #region mentions and notifications
    /// <summary>Newest first; since_id is included (id >= since_id), until_id is not.</summary>
    public JsonNode GetMentions()
    {
        ulong since = Number("since_id", 0), until = Number("until_id", ulong.MaxValue);
        var mentions = store.Mentions
            .Where(m => m.UserId == m_Me && m.Id >= since && m.Id < until && store.IsLive(m))
            .OrderByDescending(m => m.Id).Take(Count()).ToList();
        var result = new JsonArray();
        foreach (var m in mentions)
        {
            m.Listed = true;
            var item = new JsonObject { ["id"] = m.Id, ["created_at"] = Time(m.CreatedAt) };
            if (m.CommentId != 0)
            {
                var comment = store.Comments[m.CommentId];
                var json = Comment(comment);
                json["status"] = Status(store.Statuses[comment.StatusId]);
                item["comment"] = json;
            }
            else item["status"] = Status(store.Statuses[m.StatusId]);
            result.Add(item);
        }
        return result;
    }

    /// <summary>
    /// The newest count items, grouped by their status: groups newest first, items in a group
    /// oldest first.
    /// </summary>
    public JsonNode GetNotifications()
    {
        ulong since = Number("since_id", 0), until = Number("until_id", ulong.MaxValue);
        var items = store.Notifications
            .Where(n => n.UserId == m_Me && store.IsLive(n) && n.Id > since && n.Id < until)
            .OrderByDescending(n => n.Id).Take(Count());
        var result = new JsonArray();
        foreach (var group in items.GroupBy(n => n.StatusId))
        {
            result.Add(new JsonObject
            {
                ["index"] = result.Count, ["max_noti_id"] = group.Max(n => n.Id),
                ["target"] = Status(store.Statuses[group.Key]),
                ["notifications"] = List(group.OrderBy(n => n.Id).Select(n => new JsonObject
                {
                    ["id"] = n.Id, ["type"] = n.Type,
                    ["ref"] = n.Type == "comment" ? Comment(store.Comments[n.CommentId])
                        : new JsonObject { ["id"] = n.ActorId, ["created_at"] = Time(n.CreatedAt), ["user"] = User(store.Users[n.ActorId]) },
                })),
            });
        }
        return result;
    }

    /// <summary>Deletes (marks read) the signed-in user's items whose ids are given, comma-joined.</summary>
    public JsonNode DeleteNotifications()
    {
        var ids = (Param("ids") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(id => ulong.TryParse(id, out var n) ? n : throw new ApiError(400, "invalid_parameter: ids")).ToHashSet();
        foreach (var n in store.Notifications.Where(n => n.UserId == m_Me && ids.Contains(n.Id))) n.Deleted = true;
        return new JsonObject();
    }

    public JsonNode Stats()
    {
        ulong Unread(string type) => (ulong)store.Notifications.Count(n => n.UserId == m_Me && n.Type == type && store.IsLive(n));
        return new JsonObject
        {
            ["unread_mentions_count"] = store.Mentions.Count(m => m.UserId == m_Me && !m.Listed && store.IsLive(m)),
            ["unread_comments_count"] = Unread("comment"), ["unread_like_count"] = Unread("like"),
            ["unread_follow_count"] = Me.NewFollowers.Count.ToString(CultureInfo.InvariantCulture),
        };
    }
    #endregion

    #region photos
    private AlbumRec RouteAlbum => store.Albums.GetValueOrDefault(RouteNumber) ?? throw new ApiError(404, "album_not_found");

    public JsonNode GetAlbum() => Album(RouteAlbum);

    /// <summary>start-index counts from 1.</summary>
    public JsonNode GetAlbumPhotos()
    {
        var album = RouteAlbum;
        int start = (int)Math.Max(Number("start-index", 1), 1), max = Count("max-results");
        return new JsonObject
        {
            ["openSearch:totalResults"] = T(album.Photos.Count.ToString(CultureInfo.InvariantCulture)),
            ["openSearch:startIndex"] = T(start.ToString(CultureInfo.InvariantCulture)),
            ["openSearch:itemsPerPage"] = T(max.ToString(CultureInfo.InvariantCulture)),
            ["title"] = T(album.Title), ["author"] = Author(store.Users[album.UserId]),
            ["entry"] = List(album.Photos.Skip(start - 1).Take(max).Select(id => Photo(store.Photos[id]))),
        };
    }

    public JsonNode GetPhoto() => Photo(store.Photos.GetValueOrDefault(RouteNumber) ?? throw new ApiError(404, "photo_not_found"));
    #endregion
}
