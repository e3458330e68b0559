// Stand-in for the handover protocol service: forms by licence, submitted forms stored and listed.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CrsServices.Hosts;

/// <summary>
/// The handover protocol service, at the address HandoverProtocolApiClient takes from the settings
/// (HandoverProtocolServiceBaseAddress). Its JSON names the handover classes as HandoverFormSerializationBinder reads
/// and writes them ("$type": the class name, no assembly):
/// GET GetHandoverForms/{licenceCode}: the forms of data/handover/*.json, a plain array of FormRootNode objects whose
/// structure nodes name their kind (CategoryNode, QuestionNode, InformationNode, ...);
/// POST SubmitHandoverForm: a FormSubmitModel (sent as text/plain) with LicenseCode, Form, Recipients, Notes and
/// ImagesInBase64, stored for its licence code; 400 when the body is no FormSubmitModel, names no licence code or
/// carries no form of known node kinds;
/// GET GetSubmittedHandoverForms/{licenceCode}: a HandoverStatus (HandoverId, CreationTime, RecipientStatuses) for each
/// form stored for the licence code, in the order they came in.
/// </summary>
public static class HandoverHost
{
    private static readonly string[] NodeKinds =
    [
        "CategoryNode", "QuestionNode", "InformationNode", "TemperatureMeasurementNode", "TextAnswerNode",
        "CheckboxAnswerNode", "NestedCheckboxAnswerNode", "DateTimeAnswerNode",
    ];

    private static readonly ConcurrentDictionary<string, ConcurrentQueue<Submission>> Submissions = new();

    private sealed record Submission(string HandoverId, DateTime CreationTime, JsonObject Body);

    public static void MapHandoverHost(this WebApplication app)
    {
        app.MapGet($"/{ServiceHosts.Handover}/GetHandoverForms/{{licenceCode}}", () =>
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "data", "handover");
            var forms = new JsonArray(Directory.GetFiles(folder, "*.json").Order()
                .Select(file => JsonNode.Parse(File.ReadAllText(file))).ToArray());
            return Results.Text(forms.ToJsonString(), "application/json");
        });

        app.MapPost($"/{ServiceHosts.Handover}/SubmitHandoverForm", async (HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            string text = await reader.ReadToEndAsync();
            JsonObject body;
            try
            {
                body = JsonNode.Parse(text) as JsonObject;
            }
            catch (JsonException)
            {
                return Results.BadRequest("The body is no JSON.");
            }

            if (TypeName(body) != "FormSubmitModel" || TypeName(body["Form"]) != "FormRootNode" || !KnownNodes(body["Form"]))
            {
                return Results.BadRequest("The body is no FormSubmitModel with a form.");
            }

            if (body["LicenseCode"] is not JsonValue code || !code.TryGetValue(out string licenceCode)
                || string.IsNullOrWhiteSpace(licenceCode))
            {
                return Results.BadRequest("The submitted form names no licence code.");
            }

            var submission = new Submission(Guid.NewGuid().ToString(), DateTime.UtcNow, body);
            Submissions.GetOrAdd(licenceCode, _ => new ConcurrentQueue<Submission>()).Enqueue(submission);
            return Results.Ok();
        });

        app.MapGet($"/{ServiceHosts.Handover}/GetSubmittedHandoverForms/{{licenceCode}}", (string licenceCode) =>
        {
            var statuses = new JsonArray(Submissions.TryGetValue(licenceCode, out var stored)
                ? stored.Select(Status).ToArray()
                : []);
            return Results.Text(statuses.ToJsonString(), "application/json");
        });
    }

    private static string TypeName(JsonNode node)
        => node is JsonObject obj && obj["$type"] is JsonValue type && type.TryGetValue(out string name) ? name : null;

    /// <summary>Whether every node under the given one (its Contents, at any depth) is of a kind the binder knows.</summary>
    private static bool KnownNodes(JsonNode node)
        => node["Contents"] is not JsonArray contents
            || contents.All(child => NodeKinds.Contains(TypeName(child)) && KnownNodes(child));

    private static JsonNode Status(Submission submission)
        => new JsonObject
        {
            ["$type"] = "HandoverStatus",
            ["HandoverId"] = submission.HandoverId,
            ["CreationTime"] = submission.CreationTime,
            ["RecipientStatuses"] = new JsonArray((submission.Body["Recipients"] as JsonArray ?? [])
                .Select(recipient => (JsonNode)new JsonObject
                {
                    ["$type"] = "RecipientStatus",
                    ["RecipientMail"] = recipient?["EmailAddress"]?.DeepClone(),
                }).ToArray()),
        };
}
