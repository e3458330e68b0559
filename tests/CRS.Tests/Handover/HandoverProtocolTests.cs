using System.IO;
using System.Net;
using System.Net.Http;
using com.fennozo.CRS.Windows.Models.HandoverProtocol;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition;
using com.fennozo.CRS.Windows.Models.HandoverProtocol.FormDefinition.StructureNodes;
using com.fennozo.CRS.Windows.Services;
using com.fennozo.CRS.Windows.Services.HandoverProtocol;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol;
using com.fennozo.CRS.Windows.ViewModels.HandoverProtocol.Pages;
using com.fennozo.CRSAppConfiguration;

namespace CRS.Tests.Handover;

/// <summary>
/// Tests in this collection change AppConfiguration.Instance, a process-wide setting, so xUnit runs
/// them one after another instead of in parallel.
/// </summary>
[Collection(nameof(AppConfiguration))]
public class HandoverProtocolTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("crs-handover-").FullName;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own licence code and its
    /// own temporary folder.
    /// </summary>
    private readonly string _licenceCode = $"HANDOVER-{Guid.NewGuid():N}";

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    [Fact]
    public async Task Forms_AreFetchedForTheLicenceAndCachedInTheDataFolder()
    {
        // The first provider is disposed before the second is built on the same folder, so the
        // second start has only the cached file to read.
        using (var setup = new HandoverSetup(_licenceCode, _folder))
        {
            // The overview is taken before the sync, and the assertion shows that it picks up
            // forms arriving afterwards.
            var overview = setup.Get<HandoverOverviewViewModel>();

            await setup.Get<IHandoverProtocolService>().SyncForms();

            Assert.Equal(["Battery check", "Vehicle handover"], overview.Forms.Select(form => form.Title));
        }

        // The next start reads them from the data folder; a sync drops a form the service no longer serves.
        using var restarted = new HandoverSetup(_licenceCode, _folder);
        var service = restarted.Get<IHandoverProtocolService>();
        var cached = service.Forms.Single(form => form.Id == "vehicle-handover");
        Assert.Equal(["Vehicle", "Handover"], cached.Contents.Select(node => node.Title));
        // The derived node type survives the round trip through the cache file.
        Assert.IsType<NestedCheckboxAnswerNode>(((CategoryNode)cached.Contents[0]).Contents[2]);

        // This form is one the service does not serve. It is added locally so the next sync has
        // something to drop.
        service.Forms.Add(new FormRootNode { Id = "withdrawn", Title = "Withdrawn form" });
        await service.SyncForms();
        Assert.Equal(["battery-check", "vehicle-handover"], service.Forms.Select(form => form.Id));
    }

    [Fact]
    public void Forms_CachedFileCutShort_IsDroppedAtStart()
    {
        var cache = Path.Combine(_folder, "handoverdata");
        // The JSON is cut off in the middle of a value.
        File.WriteAllText(cache, "[{\"Id\":\"vehicle-hand");

        using var setup = new HandoverSetup(_licenceCode, _folder);

        Assert.Empty(setup.Get<IHandoverProtocolService>().Forms);
        // The unreadable file is deleted, not merely ignored.
        Assert.False(File.Exists(cache));
    }

    [Fact]
    public async Task Form_FilledThroughItsPagesAndSubmitted_IsListedAmongTheSubmittedForms()
    {
        using var setup = new HandoverSetup(_licenceCode, _folder);
        await setup.Get<IHandoverProtocolService>().SyncForms();
        var overview = setup.Get<HandoverOverviewViewModel>();
        var form = setup.Get<HandoverFormViewModel>();

        // StartNewForm ends by resetting the recipients page, whose last step refreshes WPF's view of the recipient
        // list (CollectionViewSource); outside WPF that step cannot load, after the form and its pages are set.
        var outsideWpf = Record.Exception(() => overview.StartNewFormCommand.Execute(overview.Forms.Single(f => f.Id == "vehicle-handover")));
        Assert.True(outsideWpf is null || (outsideWpf as FileNotFoundException)?.FileName?.StartsWith("PresentationFramework") == true,
            outsideWpf?.ToString());

        // Two category pages come from the form's contents, followed by the media, notes and
        // recipients pages.
        Assert.Equal(5, form.Pages.Count);
        var vehicle = Assert.IsType<CategoryNode>(form.CurrentPage.Content);
        ((CheckboxAnswerNode)((QuestionNode)vehicle.Contents[1]).Contents[0]).IsChecked = true;
        var damaged = (NestedCheckboxAnswerNode)vehicle.Contents[2];
        damaged.IsChecked = true;
        ((TemperatureMeasurementNode)damaged.Contents[0]).Temperature = 41.5;
        await form.NextPage();
        var handover = Assert.IsType<CategoryNode>(form.CurrentPage.Content);
        ((DateTimeAnswerNode)handover.Contents[0]).Answer = DateTime.Now;
        ((TextAnswerNode)handover.Contents[1]).Answer = "Towing Ltd";
        await form.NextPage();
        Assert.IsType<AttachMediaPage>(form.CurrentPage.Content);
        await form.NextPage();
        Assert.IsType<AddNotesPage>(form.CurrentPage.Content);
        setup.Get<AddNotesViewModel>().Notes = "Battery cooled down before towing.";
        form.PreviousPage();
        Assert.IsType<AttachMediaPage>(form.CurrentPage.Content);
        await form.NextPage();
        await form.NextPage();
        Assert.True(form.CurrentPageIsLastPage);

        // Without a recipient the form is not sent.
        await form.NextPage();
        Assert.Empty(await setup.Get<IHandoverProtocolService>().GetSubmittedHandoverStatuses());

        var recipients = setup.Get<AddRecipientsViewModel>();
        // The address has surrounding spaces and capitals. The submitted form lists it trimmed and
        // in lower case.
        recipients.RecipientInput = " Dispatch@Example.org ";
        recipients.AddRecipientCommand.Execute(null);
        object selected = null;
        // This catches the argument sent with GoToHandoverSubmittedFrom, which SetForm is given
        // below.
        setup.Get<ICRSMediatorService>().Subscribe("GoToHandoverSubmittedFrom", args => selected = args);
        await form.NextPage();

        var submittedOverview = setup.Get<SubmittedHandoverOverviewViewModel>();
        submittedOverview.LoadingCommand.Execute(null);
        // LoadingCommand loads in the background, and Forms stays null until it is done. The loop
        // polls every 100 ms, at most 100 times, so about 10 seconds.
        for (int wait = 0; submittedOverview.Forms is null && wait < 100; wait++)
        {
            await Task.Delay(100);
        }

        var status = Assert.Single(submittedOverview.Forms);
        submittedOverview.SelectedItemCommand.Execute(status);
        var submitted = setup.Get<SubmittedHandoverViewModel>();
        submitted.SetForm(selected);
        Assert.Equal(status.HandoverId, submitted.HandoverId);
        Assert.Equal(["dispatch@example.org"], submitted.Recipients.Select(recipient => recipient.RecipientMail));
    }

    [Fact]
    public async Task Submit_WithoutALicenceCode_IsRejectedByTheService()
    {
        using var setup = new HandoverSetup(licenceCode: string.Empty, _folder);
        var form = new FormRootNode { Id = "vehicle-handover", Title = "Vehicle handover" };

        // With an empty licence code, the call ends in an HttpRequestException carrying the
        // status.
        var rejected = await Assert.ThrowsAsync<HttpRequestException>(() => setup.Get<IHandoverProtocolService>().SubmitForm(form,
            [new RecipientSubmitModel("dispatch@example.org")], string.Empty, []));

        Assert.Equal(HttpStatusCode.BadRequest, rejected.StatusCode);
    }
}
