/*
 * Generic base for request builders that fixes the concrete builder type, casting itself to that
 * type in the constructor; each subclass must implement Build, which returns the matching request
 * type.
 */
namespace com.fennozo.NorreNex.Models.Builders
{
    public abstract class ExtranetServiceRequestBuilder<TExtranetServiceRequest,TExtranetServiceRequestBuilder> 
        where TExtranetServiceRequest : ExtranetServiceRequest 
        where TExtranetServiceRequestBuilder : ExtranetServiceRequestBuilder<TExtranetServiceRequest, TExtranetServiceRequestBuilder>
    {

        private TExtranetServiceRequestBuilder _instance;

        public ExtranetServiceRequestBuilder() 
        { 
            _instance = (TExtranetServiceRequestBuilder)this;
        }

        public abstract TExtranetServiceRequest Build();

    }
}
