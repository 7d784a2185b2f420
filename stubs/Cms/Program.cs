// Stand-in for the content server that the app syncs its cases from: it serves POST api/GetCases
// and GET api/Uploads/{id}.jpeg from the files of its content folder (--content, by default
// content/ beside this file), read anew on each request.
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
string content = app.Configuration["content"] ?? Path.Combine(SourceFolder(), "content");

// Without last_update: every case and diagnosis that is not deleted. With it: those changed
// since, deleted ones among them, and the images removed since.
app.MapPost("/api/GetCases", async (HttpRequest request) =>
{
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    var since = (string)body?["last_update"];
    var data = JsonNode.Parse(File.ReadAllText(Path.Combine(content, "cases.json")));
    var removed = JsonNode.Parse(File.ReadAllText(Path.Combine(content, "removed_images.json"))).AsArray();

    bool After(JsonNode node, string date) => since != null && string.CompareOrdinal((string)node[date], since) > 0;
    JsonArray Changed(string list) => new JsonArray(data[list].AsArray()
        .Where(item => since == null ? !(bool)item["is_deleted"] : After(item, "last_change"))
        .Select(item =>
        {
            var copy = item.DeepClone();
            if ((bool)copy["is_deleted"] && copy["image_list"] != null)
                copy["image_list"] = new JsonArray();
            return copy;
        }).ToArray());

    var dates = data["case_list"].AsArray().Concat(data["diagnosis_list"].AsArray()).Select(item => (string)item["last_change"])
        .Concat(removed.Select(image => (string)image["removed"]));
    var reply = new JsonObject
    {
        ["update_datetime"] = dates.Max(StringComparer.Ordinal),
        ["case_list"] = Changed("case_list"),
        ["diagnosis_list"] = Changed("diagnosis_list"),
        ["images_to_remove"] = new JsonArray(removed.Where(image => After(image, "removed")).Select(image => JsonValue.Create((int)image["id_image"])).ToArray()),
    };
    return Results.Text(reply.ToJsonString(), "application/json");
});

app.MapGet("/api/Uploads/{id:int}.jpeg", (int id) =>
{
    var file = Path.Combine(content, "uploads", id + ".jpeg");
    return File.Exists(file) ? Results.File(File.ReadAllBytes(file), "image/jpeg") : Results.NotFound();
});

app.Run();

static string SourceFolder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);
