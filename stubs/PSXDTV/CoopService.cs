// Stand-in for the PSXDTV application's cooperation service contract; the application is not part of this project.
using System.Runtime.Serialization;
using System.ServiceModel;
using daldenia.PureSpace;

namespace daldenia.PSXDTV.CoopService
{
    [ServiceContract]
    public interface ICooperationService
    {
        [OperationContract]
        void StartupRequest(ViewType viewType, StartupOption option);
    }

    public enum ViewType
    {
        Normal,
    }

    [DataContract]
    public class StartupOption
    {
        [DataMember]
        public WindowBoundsData BoundsData { get; set; }
    }
}
