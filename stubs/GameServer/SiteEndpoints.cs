// Stand-in for the game's web site (the pages its web views open): the information page that Home
// opens first (GET), the etc menu's pages and the help, and the inquiry page, which the client fetches with a form POST of the player's
// and device's details and shows as HTML.
using System.Net;

public static class SiteEndpoints
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/info", () => Results.Content("<html><body><h1>Information</h1></body></html>", "text/html; charset=utf-8"));
        // The etc menu's pages: the privacy policy, the credits and the copyright, and the menu's help.
        foreach (string page in new[] { "policy", "credit", "copyright", "help" })
            app.MapGet("/" + page, () => Results.Content("<html><body><h1>" + page + "</h1></body></html>", "text/html; charset=utf-8"));
        app.MapPost("/inquiry", async (HttpRequest request) => {
            var form = await request.ReadFormAsync();
            string From(string key) => WebUtility.HtmlEncode(form[key].ToString());
            string html = "<html><body><h1>Inquiry</h1>"
                + $"<p>{From("user_name")} ({From("user_id")}), version {From("app_version")}, {From("os_version")} {From("device_model")}</p>"
                + "<form method=\"post\" action=\"inquiry/send\"><textarea name=\"body\"></textarea><button>Send</button></form></body></html>";
            return Results.Content(html, "text/html; charset=utf-8");
        });
    }
}
