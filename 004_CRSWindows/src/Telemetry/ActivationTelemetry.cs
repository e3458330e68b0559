/*
 * Runs an activation attempt and reports its outcome to telemetry. It also sorts numeric result
 * codes into outcome categories.
 */
namespace com.fennozo.CRS.Windows.Telemetry
{
  using System;
  using System.Threading.Tasks;

  // Classifies an activation attempt for telemetry, mapping the activation
  // result codes onto activation outcomes.
  public static class ActivationTelemetry
  {
    // Records the activation outcome once, whether the attempt returns a result
    // code or throws.
    public static async Task<int> TrackActivationAsync(
      this ICrsTelemetry telemetry,
      Func<Task<int>> attempt)
    {
      int result;
      try
      {
        // An exception from the attempt is reported as Error and then rethrown as it is, so the
        // caller still sees it.
        result = await attempt();
      }
      catch
      {
        telemetry.ActivationCompleted(ActivationOutcome.Error);
        throw;
      }
      // This sits outside the try, so a throw from ActivationCompleted is not reported a second
      // time as Error.
      telemetry.ActivationCompleted(OutcomeOf(result));
      return result;
    }

    public static ActivationOutcome OutcomeOf(int result)
    {
      if(result == 0)
      {
        return ActivationOutcome.Success;
      }
      // Any code not listed here, negatives included, falls to Error. For example, 1708 gives
      // NoSeat and 42 gives Error.
      switch(result)
      {
        case 1104:
        case 20009:
        case 20020:
          return ActivationOutcome.InvalidCode;
        case 374:
        case 375:
        case 391:
        case 1708:
        case 1709:
          return ActivationOutcome.NoSeat;
        case 326:
        case 1726:
        case 20027:
          return ActivationOutcome.Expired;
        case 1715:
        case 1716:
          return ActivationOutcome.UnsupportedVersion;
        case 1732:
        case 1733:
        case 1739:
          return ActivationOutcome.LicenceMismatch;
        default:
          return ActivationOutcome.Error;
      }
    }
  }
}
