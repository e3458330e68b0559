/*
 * Wraps one System.Diagnostics.Metrics meter and a fixed set of counters, histograms and one gauge
 * behind static Record methods, so callers pass typed values instead of raw tag strings. Each
 * Record method builds a fresh TagList from its arguments. It adds required tags unconditionally
 * and optional ones only when the argument is non-null, then either adds 1 to a counter or records
 * the passed value on a histogram or gauge. The nested sealed records act as closed string
 * enumerations whose Value becomes the tag value, while AttributeKeys and MetricNames expose the
 * same literal strings for code that configures views or filters. The instruments are created
 * once, when the class is first used, and are shared by all callers; measurements leave the
 * process only when a listener such as the OpenTelemetry SDK subscribes to this meter name.
 */
using System.Diagnostics;
using System.Diagnostics.Metrics;

namespace Solmevel.OtelSemConv;

public static class Metrics
{
    /// <summary>
    /// The meter name is what an exporter or MeterListener subscribes to; a consumer configured
    /// with a different name receives none of the instruments below.
    /// </summary>
    private static readonly Meter _meter = new Meter("Solmevel.OtelSemConv", "0.1.0");
    /// <summary>
    /// Each Record method for a counter adds exactly 1 per call, so a counter's sum equals the
    /// number of calls per tag combination. Units in braces are annotations for dimensionless
    /// counts.
    /// </summary>
    private static readonly Counter<long> _appActivationCompleted = _meter.CreateCounter<long>("app.activation.completed", unit: "{activation}", description: "Number of licence activation attempts, per outcome.");
    private static readonly Counter<long> _appCacheHit = _meter.CreateCounter<long>("app.cache.hit", unit: "{hit}", description: "Cache hit count.");
    private static readonly Counter<long> _appCacheMiss = _meter.CreateCounter<long>("app.cache.miss", unit: "{miss}", description: "Cache miss count.");
    private static readonly Counter<long> _appDataReleaseDownloadCompleted = _meter.CreateCounter<long>("app.data_release.download.completed", unit: "{download}", description: "Number of data release downloads that ended, per region and outcome. A download that the user cancels or that the app closes during counts as cancelled.");
    /// <summary>
    /// Takes seconds, unlike the millisecond histograms around it. A 90-minute download is recorded
    /// as 5400, which sits on one of the boundaries in the description, whereas 5400000 would lie
    /// far beyond the top boundary of 7200.
    /// </summary>
    private static readonly Histogram<double> _appDataReleaseDownloadDuration = _meter.CreateHistogram<double>("app.data_release.download.duration", unit: "s", description: "Duration of a data release download, per region and outcome. Unit is seconds, not ms, because a download can take more than an hour. The registry and the generated code do not apply bucket boundaries. Without a View, the SDK default boundaries apply, which are spaced for ms and give no resolution under 5 s. The consumer MUST add a View with these boundaries: 1, 5, 10, 30, 60, 120, 300, 600, 900, 1200, 1800, 2700, 3600, 5400, 7200 s.");
    private static readonly Counter<long> _appFeatureUsed = _meter.CreateCounter<long>("app.feature.used", unit: "{use}", description: "Number of times a feature was used.");
    private static readonly Counter<long> _appGraphicRendered = _meter.CreateCounter<long>("app.graphic.rendered", unit: "{graphic}", description: "Number of graphics rendered by GraphicService, by vehicle type and endpoint.");
    /// <summary>
    /// Millisecond histogram, so a 1.2 s request is recorded as 1200.
    /// </summary>
    private static readonly Histogram<double> _appGraphqlRequestDuration = _meter.CreateHistogram<double>("app.graphql.request.duration", unit: "ms", description: "Duration of GraphQL requests.");
    private static readonly Counter<long> _appGraphqlRequestReceived = _meter.CreateCounter<long>("app.graphql.request.received", unit: "{request}", description: "Number of GraphQL requests received, tagged by db namespace, collection, operation type, and response status.");
    private static readonly Histogram<double> _appLaunchDuration = _meter.CreateHistogram<double>("app.launch.duration", unit: "ms", description: "Application launch (startup) duration.");
    /// <summary>
    /// The value is recorded exactly as passed, with no unit conversion, under the unit string
    /// declared here.
    /// </summary>
    private static readonly Histogram<double> _appLoadTime = _meter.CreateHistogram<double>("app.load.time", unit: "{s}", description: "Time to load from prod db");
    private static readonly Counter<long> _appModuleViewed = _meter.CreateCounter<long>("app.module.viewed", unit: "{view}", description: "Number of times a module's page was opened, per module and organization.");
    private static readonly Counter<long> _appNotificationSent = _meter.CreateCounter<long>("app.notification.sent", unit: "{notification}", description: "Number of notifications sent.");
    private static readonly Counter<long> _appRequestReceived = _meter.CreateCounter<long>("app.request.received", unit: "{request}", description: "Number of HTTP requests received by the API.");
    private static readonly Counter<long> _appRescueSheetViewed = _meter.CreateCounter<long>("app.rescue_sheet.viewed", unit: "{view}", description: "Number of times a rescue sheet was opened, per data source.");
    /// <summary>
    /// Samples are tagged only by screen name. This histogram is independent of the view counter,
    /// so a screen opened three times gives three counts and three duration samples only if both
    /// methods are called each time.
    /// </summary>
    private static readonly Histogram<double> _appScreenDuration = _meter.CreateHistogram<double>("app.screen.duration", unit: "ms", description: "Time a screen was in the foreground (time on screen).");
    private static readonly Counter<long> _appScreenViewed = _meter.CreateCounter<long>("app.screen.viewed", unit: "{view}", description: "Number of times a screen was opened.");
    /// <summary>
    /// A synchronous gauge keeps the last value recorded for each tag combination instead of
    /// summing them. Each call must therefore carry the full current session count for that
    /// combination, not a change.
    /// </summary>
    private static readonly Gauge<double> _appSessionActive = _meter.CreateGauge<double>("app.session.active", unit: "{session}", description: "Number of currently active (unexpired, authenticated) user sessions, per organization, device, client kind and operating system.");
    private static readonly Counter<long> _appVehicleLookupCompleted = _meter.CreateCounter<long>("app.vehicle_lookup.completed", unit: "{lookup}", description: "Number of completed vehicle lookups, per method, outcome and data source.");
    private static readonly Histogram<double> _appVehicleLookupDuration = _meter.CreateHistogram<double>("app.vehicle_lookup.duration", unit: "ms", description: "Duration of a vehicle lookup, from request to result, per method, outcome and data source.");
    private static readonly Counter<long> _appWidgetCreated = _meter.CreateCounter<long>("app.widget.created", unit: "{widget}", description: "Number of widgets created.");
    private static readonly Histogram<double> _appWidgetDuration = _meter.CreateHistogram<double>("app.widget.duration", unit: "ms", description: "Duration of widget operations.");
    private static readonly Counter<long> _appWidgetFailed = _meter.CreateCounter<long>("app.widget.failed", unit: "{widget}", description: "Number of failed widget operations (business-logic failures).");
    /// <summary>
    /// The unit By means bytes, so a 2 KiB payload is recorded as 2048.
    /// </summary>
    private static readonly Histogram<double> _appWidgetSize = _meter.CreateHistogram<double>("app.widget.size", unit: "By", description: "Size distribution of widget payloads.");

    /// <summary>
    /// Counts one activation attempt. The outcome can only be one of the eight ActivationOutcome
    /// instances, so the tag takes only those strings.
    /// </summary>
    public static void RecordActivationCompleted(ActivationOutcome activationOutcome)
    {
        // A default TagList starts empty. Because each call builds its own local list, tags from
        // one measurement never carry into the next.
        TagList tags = default;
        tags.Add("activation.outcome", activationOutcome.Value);
        _appActivationCompleted.Add(1L, tags);
    }

    /// <summary>
    /// The cache name is free text and is used as the tag value exactly as given, so each distinct
    /// string creates its own series. Hit and miss share the cache.name key, so the two counters
    /// can be matched per cache to compute a hit ratio.
    /// </summary>
    public static void RecordCacheHit(string cacheName)
    {
        TagList tags = default;
        tags.Add("cache.name", cacheName);
        _appCacheHit.Add(1L, tags);
    }

    /// <summary>
    /// Uses the same key as RecordCacheHit. A miss is only matched to hits of the same cache if the
    /// name string is identical.
    /// </summary>
    public static void RecordCacheMiss(string cacheName)
    {
        TagList tags = default;
        tags.Add("cache.name", cacheName);
        _appCacheMiss.Add(1L, tags);
    }

    /// <summary>
    /// Call this once for every download that ends, including cancelled ones. Calling
    /// RecordDataReleaseDownloadDuration with the same outcome and region keeps this counter
    /// aligned with the histogram's sample count.
    /// </summary>
    public static void RecordDataReleaseDownloadCompleted(DataReleaseDownloadOutcome dataReleaseDownloadOutcome, DataReleaseRegion dataReleaseRegion)
    {
        TagList tags = default;
        tags.Add("data_release.download.outcome", dataReleaseDownloadOutcome.Value);
        tags.Add("data_release.region", dataReleaseRegion.Value);
        _appDataReleaseDownloadCompleted.Add(1L, tags);
    }

    /// <summary>
    /// The value must be in seconds. The tag keys and values are identical to
    /// RecordDataReleaseDownloadCompleted, so duration samples split exactly as the completion
    /// counts do.
    /// </summary>
    public static void RecordDataReleaseDownloadDuration(double value, DataReleaseDownloadOutcome dataReleaseDownloadOutcome, DataReleaseRegion dataReleaseRegion)
    {
        TagList tags = default;
        tags.Add("data_release.download.outcome", dataReleaseDownloadOutcome.Value);
        tags.Add("data_release.region", dataReleaseRegion.Value);
        _appDataReleaseDownloadDuration.Record(value, tags);
    }

    /// <summary>
    /// The feature name is free text and is tagged as given; every distinct name is a separate
    /// series.
    /// </summary>
    public static void RecordFeatureUsed(string featureName)
    {
        TagList tags = default;
        tags.Add("feature.name", featureName);
        _appFeatureUsed.Add(1L, tags);
    }

    /// <summary>
    /// Both tags are required, so every render carries one of the two endpoint values and one of
    /// the VehicleType strings.
    /// </summary>
    public static void RecordGraphicRendered(GraphicEndpoint graphicEndpoint, VehicleType vehicleType)
    {
        TagList tags = default;
        tags.Add("graphic.endpoint", graphicEndpoint.Value);
        tags.Add("vehicle.type", vehicleType.Value);
        _appGraphicRendered.Add(1L, tags);
    }

    /// <summary>
    /// Every tag is optional. A call that passes only the value records under an empty tag set,
    /// which is a separate series from calls that pass any tag. The nullable record parameters are
    /// reference types, so each null check is what guards the read of .Value.
    /// </summary>
    public static void RecordGraphqlRequestDuration(double value, string? dbNamespace = null, GraphqlOperationType? graphqlOperationType = null, GraphqlStatus? graphqlStatus = null)
    {
        TagList tags = default;
        if (dbNamespace is not null) tags.Add("db.namespace", dbNamespace);
        if (graphqlOperationType is not null) tags.Add("graphql.operation.type", graphqlOperationType.Value);
        if (graphqlStatus is not null) tags.Add("graphql.status", graphqlStatus.Value);
        _appGraphqlRequestDuration.Record(value, tags);
    }

    /// <summary>
    /// Uses the same optional tags as RecordGraphqlRequestDuration plus db.collection.name, so
    /// counts can be broken down one level further than durations. A call with no arguments counts
    /// one request with no tags.
    /// </summary>
    public static void RecordGraphqlRequestReceived(string? dbCollectionName = null, string? dbNamespace = null, GraphqlOperationType? graphqlOperationType = null, GraphqlStatus? graphqlStatus = null)
    {
        TagList tags = default;
        if (dbCollectionName is not null) tags.Add("db.collection.name", dbCollectionName);
        if (dbNamespace is not null) tags.Add("db.namespace", dbNamespace);
        if (graphqlOperationType is not null) tags.Add("graphql.operation.type", graphqlOperationType.Value);
        if (graphqlStatus is not null) tags.Add("graphql.status", graphqlStatus.Value);
        _appGraphqlRequestReceived.Add(1L, tags);
    }

    /// <summary>
    /// The value is in milliseconds. Omitting launchType puts the sample in a series that belongs
    /// to neither the cold nor the warm value.
    /// </summary>
    public static void RecordLaunchDuration(double value, LaunchType? launchType = null)
    {
        TagList tags = default;
        if (launchType is not null) tags.Add("launch.type", launchType.Value);
        _appLaunchDuration.Record(value, tags);
    }

    /// <summary>
    /// The timeLoad string is required and becomes the time.load tag as given.
    /// </summary>
    public static void RecordLoadTime(double value, string timeLoad)
    {
        TagList tags = default;
        tags.Add("time.load", timeLoad);
        _appLoadTime.Record(value, tags);
    }

    /// <summary>
    /// The organization name is always tagged and the id only when it is supplied. The same
    /// organization reported with and without an id therefore ends up in two separate series.
    /// </summary>
    public static void RecordModuleViewed(string moduleName, string sessionOrganizationName, string? sessionOrganizationId = null)
    {
        TagList tags = default;
        tags.Add("module.name", moduleName);
        tags.Add("session.organization.name", sessionOrganizationName);
        if (sessionOrganizationId is not null) tags.Add("session.organization.id", sessionOrganizationId);
        _appModuleViewed.Add(1L, tags);
    }

    /// <summary>
    /// The channel is required and limited to the NotificationChannel values. The template id is
    /// free text, added only when it is non-null.
    /// </summary>
    public static void RecordNotificationSent(NotificationChannel notificationChannel, string? notificationTemplateId = null)
    {
        TagList tags = default;
        tags.Add("notification.channel", notificationChannel.Value);
        if (notificationTemplateId is not null) tags.Add("notification.template_id", notificationTemplateId);
        _appNotificationSent.Add(1L, tags);
    }

    /// <summary>
    /// The status code is optional and guarded by HasValue. Passing the nullable long boxes it as a
    /// plain long, so a 404 is tagged as the number 404, not as a string. The route is tagged
    /// exactly as given, so /items/1 and /items/2 would count as separate series.
    /// </summary>
    public static void RecordRequestReceived(HttpRequestMethod httpRequestMethod, string httpRoute, long? httpResponseStatusCode = null)
    {
        TagList tags = default;
        tags.Add("http.request.method", httpRequestMethod.Value);
        tags.Add("http.route", httpRoute);
        if (httpResponseStatusCode.HasValue) tags.Add("http.response.status_code", httpResponseStatusCode);
        _appRequestReceived.Add(1L, tags);
    }

    /// <summary>
    /// Tags only the data source, using the same key and values as the vehicle lookup instruments.
    /// </summary>
    public static void RecordRescueSheetViewed(VehicleDataSource vehicleDataSource)
    {
        TagList tags = default;
        tags.Add("vehicle_data.source", vehicleDataSource.Value);
        _appRescueSheetViewed.Add(1L, tags);
    }

    /// <summary>
    /// The value is in milliseconds, so 45 seconds on a screen is recorded as 45000. It shares the
    /// screen.name key with RecordScreenViewed.
    /// </summary>
    public static void RecordScreenDuration(double value, string screenName)
    {
        TagList tags = default;
        tags.Add("screen.name", screenName);
        _appScreenDuration.Record(value, tags);
    }

    /// <summary>
    /// Counts one opening per call. To line up with RecordScreenDuration, pass the identical screen
    /// name string.
    /// </summary>
    public static void RecordScreenViewed(string screenName)
    {
        TagList tags = default;
        tags.Add("screen.name", screenName);
        _appScreenViewed.Add(1L, tags);
    }

    /// <summary>
    /// The organization name is required and four tags are optional, giving at most five tags per
    /// reading. Because the gauge keeps the last value per tag set, leaving out a tag updates a
    /// different series. For example, 12 sessions reported for an organization with device mobile
    /// and 3 reported for it with no device remain two separate readings.
    /// </summary>
    public static void RecordSessionActive(double value, string sessionOrganizationName, SessionClientDevice? sessionClientDevice = null, SessionClientKind? sessionClientKind = null, SessionClientOs? sessionClientOs = null, string? sessionOrganizationId = null)
    {
        TagList tags = default;
        tags.Add("session.organization.name", sessionOrganizationName);
        if (sessionClientDevice is not null) tags.Add("session.client.device", sessionClientDevice.Value);
        if (sessionClientKind is not null) tags.Add("session.client.kind", sessionClientKind.Value);
        if (sessionClientOs is not null) tags.Add("session.client.os", sessionClientOs.Value);
        if (sessionOrganizationId is not null) tags.Add("session.organization.id", sessionOrganizationId);
        _appSessionActive.Record(value, tags);
    }

    /// <summary>
    /// Tags are added with the same keys and the same record types as in
    /// RecordVehicleLookupDuration. Calling both methods with identical arguments lets counts and
    /// durations be compared for each source, method and outcome.
    /// </summary>
    public static void RecordVehicleLookupCompleted(VehicleDataSource vehicleDataSource, VehicleLookupMethod vehicleLookupMethod, VehicleLookupOutcome vehicleLookupOutcome)
    {
        TagList tags = default;
        tags.Add("vehicle_data.source", vehicleDataSource.Value);
        tags.Add("vehicle_lookup.method", vehicleLookupMethod.Value);
        tags.Add("vehicle_lookup.outcome", vehicleLookupOutcome.Value);
        _appVehicleLookupCompleted.Add(1L, tags);
    }

    /// <summary>
    /// The value is in milliseconds from request to result, so a lookup that takes 0.35 s is
    /// recorded as 350.
    /// </summary>
    public static void RecordVehicleLookupDuration(double value, VehicleDataSource vehicleDataSource, VehicleLookupMethod vehicleLookupMethod, VehicleLookupOutcome vehicleLookupOutcome)
    {
        TagList tags = default;
        tags.Add("vehicle_data.source", vehicleDataSource.Value);
        tags.Add("vehicle_lookup.method", vehicleLookupMethod.Value);
        tags.Add("vehicle_lookup.outcome", vehicleLookupOutcome.Value);
        _appVehicleLookupDuration.Record(value, tags);
    }

    /// <summary>
    /// Counts a created widget per operation. The size bucket tag is added only when a bucket is
    /// given. The bucket is chosen by the caller and is not derived from any value passed to
    /// RecordWidgetSize.
    /// </summary>
    public static void RecordWidgetCreated(WidgetOperation widgetOperation, WidgetSizeBucket? widgetSizeBucket = null)
    {
        TagList tags = default;
        tags.Add("widget.operation", widgetOperation.Value);
        if (widgetSizeBucket is not null) tags.Add("widget.size_bucket", widgetSizeBucket.Value);
        _appWidgetCreated.Add(1L, tags);
    }

    /// <summary>
    /// The value is in milliseconds, tagged with the same operation values as the widget counter
    /// and the size histogram.
    /// </summary>
    public static void RecordWidgetDuration(double value, WidgetOperation widgetOperation)
    {
        TagList tags = default;
        tags.Add("widget.operation", widgetOperation.Value);
        _appWidgetDuration.Record(value, tags);
    }

    /// <summary>
    /// The reason is optional free text. With no reason, the failure is counted with no tags at
    /// all, because this counter has no other tag.
    /// </summary>
    public static void RecordWidgetFailed(string? widgetReason = null)
    {
        TagList tags = default;
        if (widgetReason is not null) tags.Add("widget.reason", widgetReason);
        _appWidgetFailed.Add(1L, tags);
    }

    /// <summary>
    /// Records a byte count per operation, for example 512 for a 512-byte payload on a list call.
    /// </summary>
    public static void RecordWidgetSize(double value, WidgetOperation widgetOperation)
    {
        TagList tags = default;
        tags.Add("widget.operation", widgetOperation.Value);
        _appWidgetSize.Record(value, tags);
    }

    /// <summary>
    /// Holds the same key strings that the Record methods use. The methods repeat the literals
    /// rather than referring to these constants, so renaming a key means editing both places, or
    /// the exported tag and the constant will differ.
    /// </summary>
    public static class AttributeKeys
    {
        public const string ActivationOutcome = "activation.outcome";
        public const string CacheName = "cache.name";
        public const string DataReleaseDownloadOutcome = "data_release.download.outcome";
        public const string DataReleaseRegion = "data_release.region";
        public const string DbCollectionName = "db.collection.name";
        public const string DbNamespace = "db.namespace";
        public const string FeatureName = "feature.name";
        public const string GraphicEndpoint = "graphic.endpoint";
        public const string GraphqlOperationType = "graphql.operation.type";
        public const string GraphqlStatus = "graphql.status";
        public const string LaunchType = "launch.type";
        public const string ModuleName = "module.name";
        public const string NotificationChannel = "notification.channel";
        public const string NotificationTemplateId = "notification.template_id";
        public const string HttpRequestMethod = "http.request.method";
        public const string HttpResponseStatusCode = "http.response.status_code";
        public const string HttpRoute = "http.route";
        public const string ScreenName = "screen.name";
        public const string SessionClientDevice = "session.client.device";
        public const string SessionClientKind = "session.client.kind";
        public const string SessionClientOs = "session.client.os";
        public const string SessionOrganizationId = "session.organization.id";
        public const string SessionOrganizationName = "session.organization.name";
        public const string TimeLoad = "time.load";
        public const string VehicleType = "vehicle.type";
        public const string VehicleDataSource = "vehicle_data.source";
        public const string VehicleLookupMethod = "vehicle_lookup.method";
        public const string VehicleLookupOutcome = "vehicle_lookup.outcome";
        public const string WidgetOperation = "widget.operation";
        public const string WidgetReason = "widget.reason";
        public const string WidgetSizeBucket = "widget.size_bucket";
    }

    /// <summary>
    /// Mirrors the names passed to the Create calls at the top of the class. These are separate
    /// literals too, so a renamed instrument needs its constant changed as well.
    /// </summary>
    public static class MetricNames
    {
        public const string AppActivationCompleted = "app.activation.completed";
        public const string AppCacheHit = "app.cache.hit";
        public const string AppCacheMiss = "app.cache.miss";
        public const string AppDataReleaseDownloadCompleted = "app.data_release.download.completed";
        public const string AppDataReleaseDownloadDuration = "app.data_release.download.duration";
        public const string AppFeatureUsed = "app.feature.used";
        public const string AppGraphicRendered = "app.graphic.rendered";
        public const string AppGraphqlRequestDuration = "app.graphql.request.duration";
        public const string AppGraphqlRequestReceived = "app.graphql.request.received";
        public const string AppLaunchDuration = "app.launch.duration";
        public const string AppLoadTime = "app.load.time";
        public const string AppModuleViewed = "app.module.viewed";
        public const string AppNotificationSent = "app.notification.sent";
        public const string AppRequestReceived = "app.request.received";
        public const string AppRescueSheetViewed = "app.rescue_sheet.viewed";
        public const string AppScreenDuration = "app.screen.duration";
        public const string AppScreenViewed = "app.screen.viewed";
        public const string AppSessionActive = "app.session.active";
        public const string AppVehicleLookupCompleted = "app.vehicle_lookup.completed";
        public const string AppVehicleLookupDuration = "app.vehicle_lookup.duration";
        public const string AppWidgetCreated = "app.widget.created";
        public const string AppWidgetDuration = "app.widget.duration";
        public const string AppWidgetFailed = "app.widget.failed";
        public const string AppWidgetSize = "app.widget.size";
    }
    /// <summary>
    /// Works as a closed string enumeration. The private constructor limits instances to the static
    /// fields, and Value has no setter, so a tag built from this type carries only a listed string.
    /// As a record, two instances with the same Value compare equal.
    /// </summary>
    public sealed record ActivationOutcome
    {
        public static readonly ActivationOutcome Success = new("success");
        public static readonly ActivationOutcome InvalidCode = new("invalid_code");
        public static readonly ActivationOutcome NoSeat = new("no_seat");
        public static readonly ActivationOutcome Expired = new("expired");
        public static readonly ActivationOutcome UnsupportedVersion = new("unsupported_version");
        public static readonly ActivationOutcome LicenceMismatch = new("licence_mismatch");
        public static readonly ActivationOutcome NetworkError = new("network_error");
        public static readonly ActivationOutcome Error = new("error");

        private ActivationOutcome(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// A download that the app closes partway through is reported as Cancelled, not Error,
    /// according to the counter's description.
    /// </summary>
    public sealed record DataReleaseDownloadOutcome
    {
        public static readonly DataReleaseDownloadOutcome Success = new("success");
        public static readonly DataReleaseDownloadOutcome Error = new("error");
        public static readonly DataReleaseDownloadOutcome Cancelled = new("cancelled");

        private DataReleaseDownloadOutcome(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// The region is required by both download instruments. Its lower-case values go straight into
    /// the data_release.region tag.
    /// </summary>
    public sealed record DataReleaseRegion
    {
        public static readonly DataReleaseRegion Usa = new("usa");
        public static readonly DataReleaseRegion Eu = new("eu");
        public static readonly DataReleaseRegion Pacific = new("pacific");
        public static readonly DataReleaseRegion Rsa = new("rsa");
        public static readonly DataReleaseRegion Uk = new("uk");

        private DataReleaseRegion(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Only two endpoint values exist, so every RecordGraphicRendered call falls into one of two
    /// endpoint series.
    /// </summary>
    public sealed record GraphicEndpoint
    {
        public static readonly GraphicEndpoint New = new("new");
        public static readonly GraphicEndpoint Legacy = new("legacy");

        private GraphicEndpoint(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Holds the three GraphQL operation kinds. It is optional on both GraphQL instruments, so
    /// requests without it form their own series.
    /// </summary>
    public sealed record GraphqlOperationType
    {
        public static readonly GraphqlOperationType Query = new("query");
        public static readonly GraphqlOperationType Mutation = new("mutation");
        public static readonly GraphqlOperationType Subscription = new("subscription");

        private GraphqlOperationType(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Holds three status values, shared by the GraphQL duration histogram and the request counter.
    /// </summary>
    public sealed record GraphqlStatus
    {
        public static readonly GraphqlStatus Success = new("success");
        public static readonly GraphqlStatus Error = new("error");
        public static readonly GraphqlStatus Partial = new("partial");

        private GraphqlStatus(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Both launch types are optional on RecordLaunchDuration, where a null keeps the launch.type
    /// tag off the sample.
    /// </summary>
    public sealed record LaunchType
    {
        public static readonly LaunchType Cold = new("cold");
        public static readonly LaunchType Warm = new("warm");

        private LaunchType(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// The channel is the only required tag on the notification counter, so every send falls into
    /// one of three channel series before the template id is considered.
    /// </summary>
    public sealed record NotificationChannel
    {
        public static readonly NotificationChannel Email = new("email");
        public static readonly NotificationChannel Sms = new("sms");
        public static readonly NotificationChannel Push = new("push");

        private NotificationChannel(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Upper-case method tokens follow the OpenTelemetry HTTP conventions, where _OTHER stands for
    /// any method outside the known set. Mapping unknown methods to Other keeps this tag to ten
    /// possible values.
    /// </summary>
    public sealed record HttpRequestMethod
    {
        public static readonly HttpRequestMethod Connect = new("CONNECT");
        public static readonly HttpRequestMethod Delete = new("DELETE");
        public static readonly HttpRequestMethod Get = new("GET");
        public static readonly HttpRequestMethod Head = new("HEAD");
        public static readonly HttpRequestMethod Options = new("OPTIONS");
        public static readonly HttpRequestMethod Patch = new("PATCH");
        public static readonly HttpRequestMethod Post = new("POST");
        public static readonly HttpRequestMethod Put = new("PUT");
        public static readonly HttpRequestMethod Trace = new("TRACE");
        public static readonly HttpRequestMethod Other = new("_OTHER");

        private HttpRequestMethod(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Device class for the session gauge. Other is the catch-all for devices not listed.
    /// </summary>
    public sealed record SessionClientDevice
    {
        public static readonly SessionClientDevice Desktop = new("desktop");
        public static readonly SessionClientDevice Tablet = new("tablet");
        public static readonly SessionClientDevice Mobile = new("mobile");
        public static readonly SessionClientDevice Other = new("other");

        private SessionClientDevice(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Client kind for the session gauge, optional like the other client tags.
    /// </summary>
    public sealed record SessionClientKind
    {
        public static readonly SessionClientKind Browser = new("browser");
        public static readonly SessionClientKind App = new("app");
        public static readonly SessionClientKind Other = new("other");

        private SessionClientKind(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Operating system tag for the session gauge. Other covers anything not listed, so the tag
    /// never holds an arbitrary string.
    /// </summary>
    public sealed record SessionClientOs
    {
        public static readonly SessionClientOs Windows = new("windows");
        public static readonly SessionClientOs Macos = new("macos");
        public static readonly SessionClientOs Ios = new("ios");
        public static readonly SessionClientOs Android = new("android");
        public static readonly SessionClientOs Linux = new("linux");
        public static readonly SessionClientOs Chromeos = new("chromeos");
        public static readonly SessionClientOs Other = new("other");

        private SessionClientOs(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Values are short lower-case strings used as tag values exactly as written. Other is the
    /// catch-all for renders of unlisted types.
    /// </summary>
    public sealed record VehicleType
    {
        public static readonly VehicleType Car = new("car");
        public static readonly VehicleType Truck = new("truck");
        public static readonly VehicleType Bus = new("bus");
        public static readonly VehicleType Special = new("special");
        public static readonly VehicleType Camper = new("camper");
        public static readonly VehicleType Moto = new("moto");
        public static readonly VehicleType Agro = new("agro");
        public static readonly VehicleType Constr = new("constr");
        public static readonly VehicleType Vessel = new("vessel");
        public static readonly VehicleType Trailer = new("trailer");
        public static readonly VehicleType Ess = new("ess");
        public static readonly VehicleType Other = new("other");

        private VehicleType(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Shared by the rescue sheet counter and both vehicle lookup instruments, so the same two
    /// source values appear across all three.
    /// </summary>
    public sealed record VehicleDataSource
    {
        public static readonly VehicleDataSource Local = new("local");
        public static readonly VehicleDataSource Online = new("online");

        private VehicleDataSource(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Holds the nine lookup methods. The same instance must be passed to both the lookup counter
    /// and the lookup duration for their series to match.
    /// </summary>
    public sealed record VehicleLookupMethod
    {
        public static readonly VehicleLookupMethod LicencePlate = new("licence_plate");
        public static readonly VehicleLookupMethod Vin = new("vin");
        public static readonly VehicleLookupMethod QrCode = new("qr_code");
        public static readonly VehicleLookupMethod Ocr = new("ocr");
        public static readonly VehicleLookupMethod Barcode = new("barcode");
        public static readonly VehicleLookupMethod CrsId = new("crs_id");
        public static readonly VehicleLookupMethod OemId = new("oem_id");
        public static readonly VehicleLookupMethod MakeModel = new("make_model");
        public static readonly VehicleLookupMethod Favourite = new("favourite");

        private VehicleLookupMethod(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Lookup outcomes. NotFound is a separate value from Error, so a lookup with no result is not
    /// counted as a failure.
    /// </summary>
    public sealed record VehicleLookupOutcome
    {
        public static readonly VehicleLookupOutcome Found = new("found");
        public static readonly VehicleLookupOutcome NotFound = new("not_found");
        public static readonly VehicleLookupOutcome Error = new("error");

        private VehicleLookupOutcome(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// Shared by RecordWidgetCreated, RecordWidgetDuration and RecordWidgetSize, so all three
    /// widget instruments split by the same operation values.
    /// </summary>
    public sealed record WidgetOperation
    {
        public static readonly WidgetOperation Create = new("create");
        public static readonly WidgetOperation Read = new("read");
        public static readonly WidgetOperation List = new("list");

        private WidgetOperation(string value) => Value = value;

        public string Value { get; }
    }

    /// <summary>
    /// An optional label on the widget counter. Leaving it out records the creation under the
    /// operation tag alone.
    /// </summary>
    public sealed record WidgetSizeBucket
    {
        public static readonly WidgetSizeBucket Small = new("small");
        public static readonly WidgetSizeBucket Medium = new("medium");
        public static readonly WidgetSizeBucket Large = new("large");

        private WidgetSizeBucket(string value) => Value = value;

        public string Value { get; }
    }
}
