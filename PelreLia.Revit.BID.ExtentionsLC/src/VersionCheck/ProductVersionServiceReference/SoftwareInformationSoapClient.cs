using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PelreLia.Revit.BID.ExtentionsLC.ProductVersionServiceReference
{
    /// <summary>
    /// The SOAP contract of the software information web service (an ASMX service in the default
    /// http://tempuri.org/ namespace).
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "ProductVersionServiceReference.SoftwareInformationSoap")]
    public interface ISoftwareInformationSoap
    {
        /// <summary>
        /// The latest build of the package, as "MMmm_yyyymmdd" (for example "1503_20150428").
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetLatestBuildVersion", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetLatestBuildVersion(string packageName);
    }

    /// <summary>
    /// Client of the software information web service, over the binding and address the caller
    /// gives.
    /// </summary>
    public class SoftwareInformationSoapClient : ClientBase<ISoftwareInformationSoap>, ISoftwareInformationSoap
    {
        public SoftwareInformationSoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public string GetLatestBuildVersion(string packageName)
        {
            return Channel.GetLatestBuildVersion(packageName);
        }
    }
}
