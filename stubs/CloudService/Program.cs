// Stand-in for the Peltano Cloud service, which can't be had here. It keeps organisations, with their
// user accounts, meeting rooms, devices and preferred dial-in numbers, and the sessions, in memory,
// seeded from data.json, and answers the calls that the add-in makes: the API under /api/, the
// cluster's sign-in kind check, and a plain stand-in of the single sign-on service under /ls/.
// It listens on 127.0.0.1, port 443 (https).
// Usage: CloudService <certificate.pem> <key.pem>
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;

const string SessionCookie = "CLIENT";
var web = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), web)!;
var sessions = new Dictionary<string, UserAccount>();
var ssoTokens = new Dictionary<string, UserAccount>();
var gate = new object();

var certificate = X509Certificate2.CreateFromPemFile(args[0], args[1]);
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.Listen(IPAddress.Loopback, 443, listen => listen.UseHttps(certificate));
});
var app = builder.Build();

IResult Answer(object? fields = null)
{
    var json = fields == null ? new JsonObject() : JsonSerializer.SerializeToNode(fields, web)!.AsObject();
    json["RES"] = "OK";
    return Results.Content(json.ToJsonString(), "application/json");
}

IResult Error(string code) => Results.Content(new JsonObject { ["RES"] = "ERROR", ["COD"] = code }.ToJsonString(), "application/json");

IResult Lines(params string[] lines) => Results.Text(string.Join("\n", lines));

Organisation OrganisationOf(UserAccount user) => store.Organisations.First(o => o.Users.Contains(user));

UserAccount? FindUser(string? email) =>
    store.Organisations.SelectMany(o => o.Users).FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

UserAccount? SessionUser(HttpRequest request) =>
    request.Cookies.TryGetValue(SessionCookie, out var id) && sessions.TryGetValue(id, out var user) ? user : null;

void StartSession(HttpResponse response, UserAccount user)
{
    var id = Guid.NewGuid().ToString("N");
    sessions[id] = user;
    response.Cookies.Append(SessionCookie, id, new CookieOptions { Path = "/", HttpOnly = true });
}

object RoomFields(Organisation organisation, Room room)
{
    var owner = organisation.Users.FirstOrDefault(u => u.ConnectionsId == room.OwnerConnectionsId);
    return new
    {
        room.ConnectionsId, room.Title, room.Pin, room.Description, extension = room.ConnectionsId, enabled = true,
        room.CreationDate, room.OwnerConnectionsId, ownerEmail = owner?.Email, ownerUserName = owner?.UserName
    };
}

// Answers the call for the session's user, or ET003 when there is no session
IResult ForSession(HttpRequest request, Func<UserAccount, Organisation, IResult> answer)
{
    lock (gate)
    {
        var user = SessionUser(request);
        return user == null ? Error("ET003") : answer(user, OrganisationOf(user));
    }
}

app.MapGet("/api/login", (string? login, string? password, HttpResponse response) =>
{
    lock (gate)
    {
        var user = FindUser(login);
        if (user == null || user.Password == null || user.Password != password)
        {
            return Error("E0401");
        }
        if (!user.Enabled)
        {
            return Error("E0131");
        }
        StartSession(response, user);
        return Answer();
    }
});

app.MapGet("/api/logout", (HttpRequest request) =>
{
    lock (gate)
    {
        return request.Cookies.TryGetValue(SessionCookie, out var id) && sessions.Remove(id) ? Answer() : Error("ET003");
    }
});

app.MapGet("/api/getLoggedInUserAccount", (HttpRequest request) =>
    ForSession(request, (user, _) => Answer(new { connectionsID = user.ConnectionsId, user.Email, user.UserName })));

app.MapGet("/api/getMeetingAccountList", (HttpRequest request) =>
    ForSession(request, (_, organisation) => Answer(new { meetingList = organisation.Rooms.Select(r => RoomFields(organisation, r)) })));

app.MapGet("/api/getUserAccountList", (HttpRequest request) =>
    ForSession(request, (_, organisation) => Answer(new
    {
        userList = organisation.Users.Select(u => new { u.ConnectionsId, u.Email, u.UserName, extension = u.ConnectionsId, u.Enabled, u.UsageType })
    })));

app.MapGet("/api/getDeviceList", (HttpRequest request) =>
    ForSession(request, (_, organisation) => Answer(new { deviceList = organisation.Devices })));

app.MapGet("/api/getUserAccountCallMeDetails", (string? connectionsID, HttpRequest request) =>
    ForSession(request, (_, organisation) =>
    {
        var user = organisation.Users.FirstOrDefault(u => u.ConnectionsId == connectionsID);
        return user == null
                   ? Error("E0401")
                   : Answer(new
                   {
                       connectionsID = user.ConnectionsId, displayName = user.UserName, userExtension = user.ConnectionsId,
                       pstnInboundPreferredNumbers = user.PreferredNumbers
                   });
    }));

app.MapPost("/api/createMeetingAccount", (Meeting meeting, HttpRequest request) =>
    ForSession(request, (user, organisation) =>
    {
        if (organisation.Rooms.Any(r => string.Equals(r.Title, meeting.Title?.Trim(), StringComparison.OrdinalIgnoreCase)))
        {
            return Error("E0204");
        }
        if (organisation.Rooms.Count >= organisation.MaxMeetingRooms)
        {
            return Error("E0801");
        }
        var extension = store.Organisations.SelectMany(o => o.Users.Select(u => u.ConnectionsId)
                                                             .Concat(o.Rooms.Select(r => r.ConnectionsId))
                                                             .Concat(o.Devices.Select(d => d.ConnectionsId)))
                             .Max(int.Parse) + 1;
        var room = new Room
        {
            ConnectionsId = extension.ToString(), Title = meeting.Title?.Trim(), Pin = meeting.Pin, Description = meeting.Description,
            OwnerConnectionsId = organisation.Users.Any(u => u.ConnectionsId == meeting.OwnerConnectionsId) ? meeting.OwnerConnectionsId : user.ConnectionsId,
            CreationDate = DateTime.UtcNow.ToString("o")
        };
        organisation.Rooms.Add(room);
        return Answer(RoomFields(organisation, room));
    }));

// The cluster: its nodes' addresses, and on a node the sign-in kind of an e-mail address
app.MapGet("/SeldetixCarrierServer/useragentapi", (string? api, string? email) =>
{
    if (api == "describeCluster")
    {
        return Lines("RES=OK", "node_ip_1=" + IPAddress.Loopback);
    }
    var user = api == "emailCheck" ? FindUser(email) : null;
    if (user == null)
    {
        return Lines("RES=ERROR", "errorCode=E0401", "errorDescription=Unknown e-mail address");
    }
    var loginServiceUrl = user.Sso ? store.LoginServiceUrl + "?login=" + Uri.EscapeDataString(user.Email) : "";
    return Lines("RES=OK", "loginSupportType=" + (user.Sso ? 1 : 0), "loginServiceURL=" + loginServiceUrl);
});

// Single sign-on: a plain stand-in of the sign-in service, which signs the asked-for account in
app.MapGet("/ls/login", (string? login, string? next, HttpRequest request) =>
{
    lock (gate)
    {
        var user = FindUser(login);
        if (user == null || !user.Sso || next == null)
        {
            return Results.Text("Unknown single sign-on account", statusCode: 403);
        }
        var token = Guid.NewGuid().ToString("N");
        ssoTokens[token] = user;
        var done = $"{request.Scheme}://{request.Host}/ls/done";
        return Results.Redirect($"{next}?token={token}&next={Uri.EscapeDataString(done)}");
    }
});

app.MapGet("/ls/getcookie", (string? token, HttpResponse response) =>
{
    lock (gate)
    {
        if (token == null || !ssoTokens.Remove(token, out var user))
        {
            return Results.Text("failure");
        }
        StartSession(response, user);
        return Results.Text("success");
    }
});

app.MapGet("/ls/done", () => Results.Text("You are signed in. You can close this page."));

app.Run();

class Store
{
    public string LoginServiceUrl { get; set; } = "";
    public List<Organisation> Organisations { get; set; } = new();
}

class Organisation
{
    public string Name { get; set; } = "";
    public int MaxMeetingRooms { get; set; }
    public List<UserAccount> Users { get; set; } = new();
    public List<Room> Rooms { get; set; } = new();
    public List<Device> Devices { get; set; } = new();
}

class UserAccount
{
    public string ConnectionsId { get; set; } = "";
    public string Email { get; set; } = "";
    public string? Password { get; set; }
    public bool Sso { get; set; }
    public bool Enabled { get; set; } = true;
    public string UserName { get; set; } = "";
    public string UsageType { get; set; } = "";
    public List<DialInNumber> PreferredNumbers { get; set; } = new();
}

class DialInNumber
{
    public string Id { get; set; } = "";
    public string CountryCode { get; set; } = "";
    public string PhoneNumber { get; set; } = "";
}

class Room
{
    public string ConnectionsId { get; set; } = "";
    public string? Title { get; set; }
    public string? Pin { get; set; }
    public string? Description { get; set; }
    public string? OwnerConnectionsId { get; set; }
    public string? CreationDate { get; set; }
}

class Device
{
    public string ConnectionsId { get; set; } = "";
    public string SystemName { get; set; } = "";
    public string UsageType { get; set; } = "";
}

class Meeting
{
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? OwnerConnectionsId { get; set; }
    public string? Pin { get; set; }
}
