/*
 * Carries the object whose properties PathBuilder turns into query parameters.
 */
namespace com.fennozo.MineLix.Api
{
    class RequestOptions
    {
        public RequestOptions() { }

        public RequestOptions(object customData)
        {
            CustomData = customData;
        }
        public object CustomData { get; set; }
    }
}
