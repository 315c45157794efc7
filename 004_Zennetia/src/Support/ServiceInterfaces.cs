/*
 * Service-facing interfaces cover host and port settings for a contraction-hierarchy server,
 * license checks, indexed record access to a geographic data source, and a client host that opens
 * timed request sessions.
 */
using System;
using System.Collections.Specialized;
using Elrora.Licensing;

namespace Support
{
    internal interface IHierarchyServerConfig
    {
        string ContractionHierarchyServerHostName { get; set; }

        int ContractionHierarchyServerPort { get; set; }
    }

    internal interface ILicenseValidator
    {
        bool IsLicensed(string name);

        void LoadLicense(LicenseValuesCollection values);

        void ValidateLicense(string name, NameValueCollection values);
    }

    internal interface IGeoDataSource
    {
        uint GetRecordCount();

        void SetRecord(uint index, RepositoryDescriptor descriptor);

        StampedItem FindRecord(uint index, Guid id, AuthenticateHandler handler);

        void Close();
    }

    internal interface IServiceClientHost
    {
        CalculationDispatcher Client { get; set; }

        /// <summary>
        /// CreateSession pairs a request with a timeout and returns a ResultReader to read from.
        /// </summary>
        ResultReader CreateSession(TimeSpan timeout, ApiRequest request);
    }
}
