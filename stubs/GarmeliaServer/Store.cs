// Stands in for the Garmelia API: the server's in-memory state, loaded from seed.json, and the
// changes that posting, commenting, liking, resharing and following make to it.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GarmeliaServer;

public sealed class UserRec
{
    public ulong Id;
    public string Uid = "", ScreenName = "", Password = "", Pinyin = "", City = "", Location = "",
        Description = "", SmallAvatar = "", LargeAvatar = "", IconAvatar = "";
    public DateTime CreatedAt;
    /// <summary>Followers that GET followers has not listed to this user yet.</summary>
    public HashSet<ulong> NewFollowers = new();
}

public sealed class StatusRec
{
    public ulong Id, UserId, ResharedId, PhotoId;
    public string Text = "", Category = "";
    public DateTime CreatedAt;
    public List<ulong> Likes = new();
    public bool Deleted;
}

public sealed class CommentRec
{
    public ulong Id, StatusId, UserId;
    public string Text = "";
    public DateTime CreatedAt;
    public bool Deleted;
}

/// <summary>A status or a comment (StatusId or CommentId set) that names UserId.</summary>
public sealed class MentionRec
{
    public ulong Id, UserId, StatusId, CommentId;
    public DateTime CreatedAt;
    public bool Listed;
}

/// <summary>A comment, like or reshare by ActorId on StatusId, for UserId (the status's author).</summary>
public sealed class NotiRec
{
    public ulong Id, UserId, StatusId, ActorId, CommentId;
    public string Type = "";
    public DateTime CreatedAt;
    public bool Deleted;
}

public sealed class AlbumRec
{
    public ulong Id, UserId;
    public string Title = "";
    public DateTime CreatedAt, Updated;
    public List<ulong> Photos = new();
}

public sealed class PhotoRec
{
    public ulong Id, AlbumId;
    public string Text = "";
    public byte[] Bytes = [];
    public int Width, Height;
    public DateTime CreatedAt;
}

/// <summary>Text made ready to send: HTML-escaped, with entities indexed in the escaped text.</summary>
public sealed record RichText(string Escaped, JsonObject Entities, List<ulong> MentionedUserIds);

public sealed class ApiError(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

public sealed class Store
{
    public readonly Dictionary<ulong, UserRec> Users = new();
    /// <summary>Who follows whom, oldest first.</summary>
    public readonly List<(ulong From, ulong To)> Follows = new();
    public readonly Dictionary<ulong, StatusRec> Statuses = new();
    public readonly Dictionary<ulong, CommentRec> Comments = new();
    public readonly List<MentionRec> Mentions = new();
    public readonly List<NotiRec> Notifications = new();
    public readonly Dictionary<ulong, AlbumRec> Albums = new();
    public readonly Dictionary<ulong, PhotoRec> Photos = new();
    public readonly Dictionary<string, ulong> Tokens = new();
    private ulong m_StatusSeq, m_CommentSeq, m_MentionSeq, m_NotiSeq, m_AlbumSeq, m_PhotoSeq;

    private sealed record SeedUser(ulong Id, string Uid, string ScreenName, string Password, string? Pinyin,
        string? City, string? Location, string? Description, string? SmallAvatar, string? LargeAvatar,
        string? IconAvatar, List<ulong>? Following);
    private sealed record SeedFile(List<SeedUser> Users);

    public static Store Load(string path)
    {
        var options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };
        var seed = JsonSerializer.Deserialize<SeedFile>(File.ReadAllText(path), options)
            ?? throw new InvalidDataException("seed.json is empty");
        var store = new Store();
        var now = DateTime.Now;
        foreach (var u in seed.Users)
        {
            store.Users[u.Id] = new UserRec
            {
                Id = u.Id, Uid = u.Uid, ScreenName = u.ScreenName, Password = u.Password, Pinyin = u.Pinyin ?? "",
                City = u.City ?? "", Location = u.Location ?? "", Description = u.Description ?? "",
                SmallAvatar = u.SmallAvatar ?? "", LargeAvatar = u.LargeAvatar ?? "", IconAvatar = u.IconAvatar ?? "",
                CreatedAt = now.Date.AddDays(-100 + (int)u.Id),
            };
        }
        foreach (var u in seed.Users)
            foreach (var to in u.Following ?? [])
                store.Follows.Add((u.Id, to));
        return store;
    }

    /// <summary>A user by numeric id or uid, or also by screen name (sign-in).</summary>
    public UserRec? FindUser(string? key, bool byScreenName = false)
    {
        if (string.IsNullOrEmpty(key)) return null;
        if (ulong.TryParse(key, out var id) && Users.TryGetValue(id, out var byId)) return byId;
        return Users.Values.FirstOrDefault(u => string.Equals(u.Uid, key, StringComparison.OrdinalIgnoreCase))
            ?? (byScreenName ? Users.Values.FirstOrDefault(u => u.ScreenName == key) : null);
    }

    public bool IsFollowing(ulong from, ulong to) => Follows.Contains((from, to));

    /// <summary>Deleted, or a reshare of a deleted status.</summary>
    public bool IsGone(StatusRec s) =>
        s.Deleted || (s.ResharedId != 0 && Statuses[s.ResharedId].Deleted);

    public StatusRec? LiveStatus(ulong id) =>
        Statuses.TryGetValue(id, out var s) && !IsGone(s) ? s : null;

    public IEnumerable<StatusRec> LiveReshares(ulong id) =>
        Statuses.Values.Where(s => s.ResharedId == id && !s.Deleted).OrderBy(s => s.Id);

    public IEnumerable<CommentRec> LiveComments(ulong statusId) =>
        Comments.Values.Where(c => c.StatusId == statusId && !c.Deleted).OrderBy(c => c.Id);

    public bool IsLive(MentionRec m) => m.CommentId != 0
        ? !Comments[m.CommentId].Deleted && LiveStatus(Comments[m.CommentId].StatusId) != null
        : LiveStatus(m.StatusId) != null;

    public bool IsLive(NotiRec n) => !n.Deleted && LiveStatus(n.StatusId) != null;

    public StatusRec AddStatus(ulong userId, string text, string category, ulong resharedId)
    {
        var s = new StatusRec
        {
            Id = ++m_StatusSeq, UserId = userId, Text = text, Category = category, ResharedId = resharedId, CreatedAt = DateTime.Now,
        };
        Statuses[s.Id] = s;
        foreach (var uid in Rich(text).MentionedUserIds.Where(uid => uid != userId))
            Mentions.Add(new MentionRec { Id = ++m_MentionSeq, UserId = uid, StatusId = s.Id, CreatedAt = s.CreatedAt });
        return s;
    }

    public CommentRec AddComment(StatusRec status, ulong userId, string text)
    {
        var c = new CommentRec { Id = ++m_CommentSeq, StatusId = status.Id, UserId = userId, Text = text, CreatedAt = DateTime.Now };
        Comments[c.Id] = c;
        foreach (var uid in Rich(text).MentionedUserIds.Where(uid => uid != userId))
            Mentions.Add(new MentionRec { Id = ++m_MentionSeq, UserId = uid, CommentId = c.Id, CreatedAt = c.CreatedAt });
        Notify(status, userId, "comment", c.Id);
        return c;
    }

    /// <summary>Tells the status's author about another user's comment, like or reshare.</summary>
    public void Notify(StatusRec status, ulong actorId, string type, ulong commentId = 0)
    {
        if (status.UserId == actorId) return;
        Notifications.Add(new NotiRec
        {
            Id = ++m_NotiSeq, UserId = status.UserId, StatusId = status.Id, ActorId = actorId, CommentId = commentId,
            Type = type, CreatedAt = DateTime.Now,
        });
    }

    /// <summary>Files the image as a photo in the user's album, made at their first upload.</summary>
    public PhotoRec AddPhoto(UserRec user, byte[] bytes, string text)
    {
        var now = DateTime.Now;
        var album = Albums.Values.FirstOrDefault(a => a.UserId == user.Id);
        if (album == null)
        {
            album = new AlbumRec { Id = ++m_AlbumSeq, UserId = user.Id, Title = user.ScreenName + "的相册", CreatedAt = now };
            Albums[album.Id] = album;
        }
        var (width, height) = JpegSize(bytes);
        var photo = new PhotoRec
        {
            Id = ++m_PhotoSeq, AlbumId = album.Id, Text = text, Bytes = bytes, Width = width, Height = height, CreatedAt = now,
        };
        Photos[photo.Id] = photo;
        album.Photos.Add(photo.Id);
        album.Updated = now;
        return photo;
    }

    /// <summary>Width and height from the first SOF segment of a JPEG; (0, 0) if there is none.</summary>
    public static (int Width, int Height) JpegSize(byte[] b)
    {
        if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return (0, 0);
        int i = 2;
        while (i + 3 < b.Length)
        {
            if (b[i] != 0xFF) { i++; continue; }
            byte marker = b[i + 1];
            if (marker == 0xFF) { i++; continue; }
            if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD9)) { i += 2; continue; }
            int length = (b[i + 2] << 8) | b[i + 3];
            bool isSof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
            if (isSof && i + 8 < b.Length)
                return ((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
            i += 2 + length;
        }
        return (0, 0);
    }

    // An http(s) address runs over printable ASCII except < > and "; @uid of a known user; #topic#.
    private static readonly Regex EntityPattern = new(
        @"(?<url>https?://[\x21-\x7E-[<>""]]+)|@(?<uid>[A-Za-z0-9_\-]+)|(?<topic>#[^#\r\n]+#)");

    /// <summary>
    /// Escapes &amp; &lt; &gt; and " as HTML entities and finds the entities, with indices
    /// [start, end) counted in the escaped text.
    /// </summary>
    public RichText Rich(string raw)
    {
        var escaped = new StringBuilder();
        var at = new int[raw.Length + 1];
        for (int i = 0; i < raw.Length; i++)
        {
            at[i] = escaped.Length;
            escaped.Append(raw[i] switch { '&' => "&amp;", '<' => "&lt;", '>' => "&gt;", '"' => "&quot;", var ch => ch.ToString() });
        }
        at[raw.Length] = escaped.Length;

        JsonArray mentions = new(), topics = new(), urls = new();
        var mentioned = new List<ulong>();
        foreach (Match m in EntityPattern.Matches(raw))
        {
            int start = m.Index, end = m.Index + m.Length;
            if (m.Groups["url"].Success)
            {
                while (end > start && ".,;:!?)'".Contains(raw[end - 1])) end--;
                string url = raw[start..end];
                urls.Add(new JsonObject { ["url"] = url, ["expanded_url"] = url, ["indices"] = new JsonArray(at[start], at[end]) });
            }
            else if (m.Groups["topic"].Success)
            {
                topics.Add(new JsonObject { ["text"] = m.Value, ["indices"] = new JsonArray(at[start], at[end]) });
            }
            else if (Users.Values.FirstOrDefault(u => u.Uid == m.Groups["uid"].Value) is { } user)
            {
                mentions.Add(new JsonObject
                {
                    ["screen_name"] = user.ScreenName, ["uid"] = user.Uid, ["id"] = user.Id,
                    ["indices"] = new JsonArray(at[start], at[end]),
                });
                if (!mentioned.Contains(user.Id)) mentioned.Add(user.Id);
            }
        }
        var entities = new JsonObject { ["user_mentions"] = mentions, ["topics"] = topics, ["urls"] = urls };
        return new RichText(escaped.ToString(), entities, mentioned);
    }
}
