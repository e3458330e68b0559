// Stand-in for the subscription (licence) service: it always refuses.
using System.Xml.Linq;

namespace CrsServices.Hosts;

/// <summary>
/// Subscription (licence) service: POST {subservice_base_address}/ExtranetSubscriptionService/SubscriptionService.asmx/SubscriptionRequest
/// with the form field subscriptionXMLRequest (013 Activation.sendSubscriptionServiceRequest). The stand-in reads the
/// request and always refuses it: a 200 reply whose error is 1104 (SubscriptionServiceErrors.UNKNOWN_LICENSECODE),
/// so the program shows its failure pages. It never issues an activation code, a licence file or a valid reply.
/// </summary>
public static class SubscriptionHost
{
    private const string ReplyNamespace = "https://subscription.example/webservices/";

    private const int UnknownLicenseCode = 1104;

    public static void MapSubscriptionHost(this WebApplication app)
    {
        app.MapPost($"/{ServiceHosts.Subscription}/ExtranetSubscriptionService/SubscriptionService.asmx/SubscriptionRequest", async (HttpRequest request) =>
        {
            if (!request.HasFormContentType)
            {
                return Results.BadRequest("form field subscriptionXMLRequest expected");
            }

            var form = await request.ReadFormAsync();
            string xml = form["subscriptionXMLRequest"];
            if (string.IsNullOrWhiteSpace(xml))
            {
                return Results.BadRequest("form field subscriptionXMLRequest expected");
            }

            var subscriptionRequest = XElement.Parse(xml);
            app.Logger.LogInformation("Subscription request {Action} for licence code {LicenseCode}: refused with {Error}",
                subscriptionRequest.Attribute("Action")?.Value,
                subscriptionRequest.Element("SubscriptionInfo")?.Element("LicenseCode")?.Value,
                UnknownLicenseCode);

            XNamespace ns = ReplyNamespace;
            var reply = new XElement(ns + "SubscriptionReply", new XElement(ns + "error", UnknownLicenseCode));
            return Results.Text(reply.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
        });
    }
}
