/*
 * Service wrapper that owns the data provider other services reach by the name
 * DataProviderService. Mount builds the provider from connection settings through the class
 * factory, and Unmount drops it. Start and Stop only switch the reported state and neither one
 * mounts anything, so Mount must be called separately.
 */
namespace wkfeng
{
    using wkflib;
    using wkfdp;
    using Renrato.Common;

    public class CDataProviderService : IService
    {
        private const string DATAPROVIDER_SERVICE = "DataProviderService";

        private IDataProvider moProvider;
        private bool mbDPMounted;
        private EnumServiceState meState;

        public IDataProvider DataProvider
        {
            get
            {
                return moProvider;
            }
        }

        public bool IsMounted
        {
            get
            {
                return mbDPMounted;
            }
        }

        public void Mount(IDPConnector poDPConnector)
        {
            // IsMounted becomes true only after the factory call returns.
            moProvider = new CDataProvideClassFactory().GetDataProvider(poDPConnector);

            mbDPMounted = true;
        }

        public void Unmount()
        {
            // After Unmount, DataProvider returns null, and CNotificationService would pick that
            // null up as its data handler when it starts.
            moProvider = null;
            mbDPMounted = false;
        }

        string IService.ServiceName
        {
            get
            {
                return DATAPROVIDER_SERVICE;
            }
        }

        EnumServiceState IService.State
        {
            get
            {
                return meState;
            }
        }

        bool IService.Start(IServiceManager pServiceManager)
        {
            meState = EnumServiceState.essRunning;
            return true;
        }

        bool IService.Stop()
        {
            meState = EnumServiceState.essStopped;
            return true;
        }
    }
}
