// Stand-in for the company gateway: the login and mark requests that CheckPoint sends, checked against the
// companies and users of gateway.json. Each recorded mark is printed and kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class Gateway
{
    public record User(string name, string password, string card, string[] functions);

    private record Session(string Company, string Code, User User);

    public static readonly ConcurrentQueue<string> Marks = new ConcurrentQueue<string>();

    private static readonly ConcurrentDictionary<string, Session> Sessions = new ConcurrentDictionary<string, Session>();

    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var companies = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, User>>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gateway.json")));
        var app = WebApplication.Create(args);

        /* a manager with the password, or a badge from the kiosk: empty password and device_id "app=2" */
        app.MapPost("/login", (Dictionary<string, string> login, HttpResponse response) =>
        {
            var empresa = login.GetValueOrDefault("empresa") ?? "";
            var usuario = login.GetValueOrDefault("usuario") ?? "";
            if (!companies.TryGetValue(empresa, out var users) || !users.TryGetValue(usuario, out var user))
                return Results.Unauthorized();

            var badge = string.IsNullOrEmpty(login.GetValueOrDefault("clave")) && login.GetValueOrDefault("device_id") == "app=2";
            if (!badge && (user.password == null || user.password != login.GetValueOrDefault("clave")))
                return Results.Unauthorized();

            var session = Guid.NewGuid().ToString("N");
            Sessions[session] = new Session(empresa, usuario, user);
            response.Cookies.Append("session", session);

            return badge
                ? Results.Json(new { nombre = user.name })
                : Results.Json(new { nombre = user.name, id_user = usuario, version = "1", card = user.card, logo = users.Keys, funciones = user.functions ?? new string[0] });
        });

        app.MapPost("/Mark", (JsonElement mark, HttpRequest request) =>
        {
            if (!Sessions.TryGetValue(request.Cookies["session"] ?? "", out var session))
                return Results.Unauthorized();

            var recorded = $"[mark] {session.Company} {session.Code} {session.User.name} {mark.GetProperty("hora")}";
            Marks.Enqueue(recorded);
            Console.WriteLine(recorded);
            return Results.Ok();
        });

        return app;
    }
}
