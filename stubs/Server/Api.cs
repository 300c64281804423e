// Stands in for the app's backend: the API address /AppApi/Api.aspx (GET ?Action=TimeStamp; POST ?Action=X&TimeStamp=n with a text/plain JSON body).
// An area adds an action in its IArea.Actions: actions["X"] = c => Api.Ok(new { ... }) or Api.Fail(ErrorCodes.NoData, "中文訊息"); set c.Note for the console line.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public delegate JsonObject ApiAction(Call c);

/// <summary>The app's ErrorCodes (Enums/SystemEnum.cs), by position.</summary>
public enum ErrorCodes
{
    Para_NoAction = 0, Para_TimeStampOver, Para_Incompatible, Para_NoBody, Para_BodyIncompatible, ProcException,
    ProcFail, DbError, NetworkNotConnected, NoData, PasswordIncorrect, OverErrorCnt, MemberEMailExist,
}

/// <summary>A device as the app sends it: flat (requests inheriting Device) or nested as "device".</summary>
public class DeviceInfo
{
    public string DeviceID { get; set; } = "";
    public string DeviceModel { get; set; } = "";
    public string DevicePlatform { get; set; } = "";
    public string DeviceVersion { get; set; } = "";
}

/// <summary>One API call: the state, the request body and helpers to read it case-insensitively.</summary>
public sealed class Call
{
    public State S { get; init; }
    public HttpContext Http { get; init; }
    public JsonElement Body { get; init; }
    public string Origin => Http.Origin();
    /// <summary>Printed after the action's name on the server's console.</summary>
    public string Note { get; set; } = "";

    public T Read<T>() => Body.Deserialize<T>(Json.Options);
    public T Read<T>(string name) => Body.Read<T>(name);
    public string Str(string name) => Body.Find(name) is { } v ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText()) : "";
    public int Int(string name) => int.TryParse(Str(name), out var i) ? i : 0;
    public DeviceInfo Device => (Body.Find("device") is { ValueKind: JsonValueKind.Object } d ? d.Deserialize<DeviceInfo>(Json.Options) : Read<DeviceInfo>()) ?? new DeviceInfo();
}

public static class Api
{
    public const string Path = "/AppApi/Api.aspx";

    public static JsonObject Ok(object payload = null)
    {
        var o = new JsonObject { ["Result"] = true, ["ErrCode"] = 0, ["ErrMsg"] = null, ["CustErrMsg"] = null };
        if (payload != null)
            foreach (var p in JsonSerializer.SerializeToNode(payload, Json.Options).AsObject())
                o[p.Key] = p.Value?.DeepClone();
        return o;
    }

    public static JsonObject Fail(ErrorCodes code, string custErrMsg, string errMsg = null) =>
        new() { ["Result"] = false, ["ErrCode"] = (int)code, ["ErrMsg"] = errMsg ?? code.ToString(), ["CustErrMsg"] = custErrMsg };

    internal static void Map(WebApplication app, State s, Dictionary<string, ApiAction> actions)
    {
        app.MapGet(Path, (HttpContext h) => h.Request.Query["Action"] == "TimeStamp"
            ? Results.Text(DateTimeOffset.Now.ToUnixTimeSeconds().ToString())
            : Results.Json(Fail(ErrorCodes.Para_NoAction, "系統發生錯誤（無此功能）！"), Json.Options));

        app.MapPost(Path, async (HttpContext h) =>
        {
            string name = h.Request.Query["Action"];
            string text = await new StreamReader(h.Request.Body).ReadToEndAsync();
            return Results.Json(Answer(s, actions, h, name ?? "", text), Json.Options);
        });
    }

    static JsonObject Answer(State s, Dictionary<string, ApiAction> actions, HttpContext h, string name, string text)
    {
        if (!actions.TryGetValue(name, out var action))
        {
            Console.WriteLine($"Api {name} unknown action");
            return Fail(ErrorCodes.Para_NoAction, "系統發生錯誤（無此功能）！");
        }
        if (string.IsNullOrWhiteSpace(text))
        {
            Console.WriteLine($"Api {name} no body");
            return Fail(ErrorCodes.Para_NoBody, "系統發生錯誤（未傳送資料）！");
        }
        JsonElement body;
        try { using var doc = JsonDocument.Parse(text); body = doc.RootElement.Clone(); }
        catch (JsonException)
        {
            Console.WriteLine($"Api {name} body is not JSON");
            return Fail(ErrorCodes.Para_BodyIncompatible, "系統發生錯誤（資料格式不符）！");
        }
        var call = new Call { S = s, Http = h, Body = body };
        try
        {
            JsonObject answer;
            lock (s) { answer = action(call); s.Answered.Add(name); }
            var refused = answer["Result"]?.GetValue<bool>() == false ? $" -> refused {answer["ErrCode"]} {answer["CustErrMsg"]}" : "";
            Console.WriteLine($"Api {name} {call.Note}".TrimEnd() + refused);
            return answer;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Api {name} failed: {ex.Message}");
            return Fail(ErrorCodes.ProcException, "系統發生錯誤！", ex.Message);
        }
    }
}
