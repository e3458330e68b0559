/*
 * Wraps the object whose non-null properties PathBuilder.BuildPath turns into query parameters.
 */
namespace com.fennozo.CallaLin.Api
{
    class RequestOptions
    {
        public object CustomData
        {
            get;
            set;
        }

        public RequestOptions()
        {

        }

        public RequestOptions(object customData)
        {
            this.CustomData = customData;
        }
    }
}
