/*
 * Holds the logger shared by the business services and rejects null at construction.
 */
namespace com.fennozo.CRS.Windows.Services
{
    #region using Directives

    using System;
    using Microsoft.Extensions.Logging;

    #endregion

    public class BusinessService : IBusinessService
    {
        #region Constructors
        /// <summary>
        /// Subclasses pass their own ILogger&lt;T&gt;. It converts to this parameter because
        /// ILogger's type parameter is covariant, so the log category stays the subclass type.
        /// </summary>
        public BusinessService(ILogger<BusinessService> logger)
        {
            ALogger = logger ?? throw new ArgumentNullException("logger");
        }
        #endregion

        #region Public Properties
        public ILogger ALogger { get; }
        #endregion
    }
}
