// Stand-in for the REST server's storage: the JSON data files under its data folder, loaded on first
// use and kept in memory with everything clients write; with StateDir set, written collections are
// also saved there and read back on the next start. The users come from the settings. The data
// files' times are served moved by whole days, so that the day of the latest product ingestion is today.
using System.Globalization;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MintakaServer;

public class UserAccount
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public long PartyId { get; set; }
    public string GivenName { get; set; }
    public string Surname { get; set; }
    public string PreferredName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public List<string> Capabilities { get; set; } = new();
}

public class Store
{
    private readonly Dictionary<string, JsonArray> _collections = new();

    public Store(string dataDir, string stateDir, List<UserAccount> users)
    {
        DataDir = dataDir;
        StateDir = stateDir;
        Users = users;
    }

    public string DataDir { get; }

    public string StateDir { get; }

    public List<UserAccount> Users { get; }

    /// <summary>The most items one page of a list holds, whatever limit the client asks for.</summary>
    public int MaxPageSize { get; set; } = 1000;

    /// <summary>Lock this while reading or changing a collection.</summary>
    public object Sync { get; } = new();

    /// <summary>The collection held in {name}.json (an empty one when there is no file).</summary>
    public JsonArray Collection(string name)
    {
        lock (Sync)
        {
            if (!_collections.TryGetValue(name, out var collection))
            {
                string file = new[] { StateDir, DataDir }.Where(dir => dir != null)
                    .Select(dir => Path.Combine(dir, name + ".json")).FirstOrDefault(File.Exists);
                collection = file == null ? new JsonArray()
                    : JsonNode.Parse(file == Path.Combine(DataDir, name + ".json") ? Shifted(File.ReadAllText(file)) : File.ReadAllText(file)).AsArray();
                _collections[name] = collection;
            }
            return collection;
        }
    }

    /// <summary>How far the data files' times are moved: whole days from the latest lastIngestion of products.json to today.</summary>
    public TimeSpan Shift => _shift ??= DateTime.UtcNow.Date - JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "products.json"))).AsArray()
        .Select(p => Time(p["lastIngestion"])).Max().GetValueOrDefault(DateTime.UtcNow).Date;

    private TimeSpan? _shift;

    private string Shifted(string json) => Regex.Replace(json, "\"(\\d{4}-\\d\\d-\\d\\dT[\\d:.]+Z)\"",
        m => $"\"{ParseTime(m.Groups[1].Value) + Shift:yyyy-MM-dd'T'HH:mm:ss'Z'}\"");

    /// <summary>Call after changing a collection: saves it to StateDir when one is set.</summary>
    public void Save(string name)
    {
        if (StateDir == null)
            return;
        lock (Sync)
        {
            Directory.CreateDirectory(StateDir);
            File.WriteAllText(Path.Combine(StateDir, name + ".json"), Collection(name).ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    private static readonly ConditionalWeakTable<JsonArray, StrongBox<long>> LastIds = new();

    /// <summary>An id above every id the collection holds or has given out, so a deleted record's id is not given again.</summary>
    public static long NextId(JsonArray collection, string idName) =>
        NextId(collection, collection.Select(item => item[idName]?.GetValue<long>() ?? 0));

    /// <summary>An id above the given ids of the collection's records and every id it has given out.</summary>
    public static long NextId(JsonArray collection, IEnumerable<long> ids)
    {
        var last = LastIds.GetOrCreateValue(collection);
        return last.Value = Math.Max(last.Value, ids.DefaultIfEmpty(0).Max()) + 1;
    }

    /// <summary>Plain sign-in stand-in: Basic credentials of a user listed in the settings.</summary>
    public UserAccount SignIn(string authorization)
    {
        if (!AuthenticationHeaderValue.TryParse(authorization, out var header) || header.Scheme != "Basic")
            return null;
        string[] pair;
        try
        {
            pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter ?? "")).Split(':', 2);
        }
        catch (FormatException)
        {
            return null;
        }
        lock (Sync)
        {
            return Users.FirstOrDefault(u => pair.Length == 2 && u.UserName == pair[0] && u.Password == pair[1]);
        }
    }

    public static DateTime? ParseTime(string value) =>
        string.IsNullOrEmpty(value) ? null
            : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

    public static DateTime? Time(JsonNode node) => ParseTime(node?.GetValue<string>());
}

public static class RequestExtensions
{
    /// <summary>The signed-in user of a request under the REST base path.</summary>
    public static UserAccount Account(this HttpContext context) => context.Items[nameof(UserAccount)] as UserAccount;

    public static bool HasCapability(this HttpContext context, string capability) =>
        context.Account()?.Capabilities.Contains(capability) == true;
}
