/*
 * Acts as the MSSQLSERVER data provider: Init wraps the supplied connector in a CConnection, and
 * GetDataSource builds an access object for the requested kind of workflow data and hands it that
 * shared connection. StartSession and EndSession pass straight through to the same connection, so
 * data sources from one provider share its sessions. Init must run first, because the other
 * methods use the connection only Init sets.
 */
using System;
using WkfHelper;
using wkflib;

namespace wkfmssql
{
    public class CMSSqlDP : IWkfDataHandler, IDataProvider
    {

        /// <summary>
        /// Returned by Type to identify this provider.
        /// </summary>
        const string PROVIDER_TYPE = "MSSQLSERVER";

        /// <summary>
        /// Shared by every data source this instance creates; null until Init is called.
        /// </summary>
        IConnection moConn = null;
        public string Type
        {
            get { return PROVIDER_TYPE; }
        }

        /// <summary>
        /// Builds a new access object on each call rather than caching one; for example,
        /// dsWORKITEMS yields a CWorkitemsDP and dsCACHE_ITEMS a CCacheItemsDP.
        /// </summary>
        public object GetDataSource(DataSourceEnum peDataSource)
        {
            IDataSource poDAO = null;

             if (peDataSource == DataSourceEnum.dsWORKITEMS)
            {
                poDAO = new CWorkitemsDP();
            }
            else if (peDataSource == DataSourceEnum.dsWORKFLOW_DEFINITIONS)
            {
                poDAO = new CWkfDefinitionsDP();
            }
            else if (peDataSource == DataSourceEnum.dsPROCESS_PARAMETERS)
            {
                poDAO = new CProcessParamsDP();
            }
            else if (peDataSource == DataSourceEnum.dsWORKFLOW_ENGINE)
            {
                poDAO = new CWkfEngineDP();
            }
            else if (peDataSource == DataSourceEnum.dsACTIVITY_INSTANCES)
            {
                poDAO = new CActivityInstanceDP();
            }
            else if (peDataSource == DataSourceEnum.dsACTIVITIES)
            {
                poDAO = new CActivitiesDP();
            }
            else if (peDataSource == DataSourceEnum.dsATTACHMENTS)
            {
                poDAO = new CAttachmentDP();
            }
            else if (peDataSource == DataSourceEnum.dsMESSAGE)
            {
                poDAO = new CMessageDP();
            }
            else if (peDataSource == DataSourceEnum.dsACTIVITY_INSTANCE_DATA)
            {
                poDAO = new CActivityInstanceDataDP();
            }
            else if (peDataSource == DataSourceEnum.dsACTIVITY_PARAM_BAGS)
            {
                poDAO = new CActivityParamBagDP();
            }
            else if (peDataSource == DataSourceEnum.dsPI_RELEVENT_DATA)
            {
                poDAO = new CPIReleventDataDP();
            }
            else if (peDataSource == DataSourceEnum.dsPROCESS_INST_DATA)
            {
                poDAO = new CProcInstDataDP();
            }
            else if (peDataSource == DataSourceEnum.dsPATH_INSTANCES)
            {
                poDAO = new CPathInstanceDP();
            }
            else if (peDataSource == DataSourceEnum.dsPROCESS_INSTANCES)
            {
                poDAO = new CProcInstanceDP();
            }
            else if (peDataSource == DataSourceEnum.dsPROCESS_INSTANCES_DATA)
            {
                // dsPROCESS_INSTANCES_DATA maps to CAIPropertyDataDP, while the similarly named
                // dsPROCESS_INST_DATA above maps to CProcInstDataDP.
                poDAO = new CAIPropertyDataDP();
            }
            else if (peDataSource == DataSourceEnum.dsACTIVITY_PROPERTY_BAGS)
            {
                poDAO = new CActivityPropertyBagDP();
            }
            else if (peDataSource == DataSourceEnum.dsSPLIT_INSTANCES)
            {
                poDAO = new CSplitInstanceDP();
            }
            else if (peDataSource == DataSourceEnum.dsSWITCHES)
            {
                poDAO = new CSwitchesDP();
            }
            else if (peDataSource == DataSourceEnum.dsTHREAD_INSTANCES)
            {
                poDAO = new CThreadInstanceDP();
            }
            else if (peDataSource == DataSourceEnum.dsTRANSITIONS)
            {
                poDAO = new CTransitionsDP();
            }
            else if (peDataSource == DataSourceEnum.dsCACHE_ITEMS)
            {
                poDAO = new CCacheItemsDP();
            }

            // Binds the new data source to the provider's single connection, so its work runs in
            // the current session.
            poDAO.Init(moConn);

            return poDAO;
        }

        /// <summary>
        /// Calling this again replaces the connection given to data sources created afterwards.
        /// </summary>
        public void Init(wkflib.IDPConnector poDPConnector)
        {
            CConnection o = new CConnection();
            o.Init(poDPConnector);

            moConn = o;
        }

        public void StartSession()
        {
            moConn.StartSession();
        }

        /// <summary>
        /// pbCommit is passed through unchanged; the connection decides how to commit or discard
        /// the work.
        /// </summary>
        public void EndSession(bool pbCommit)
        {
            moConn.EndSession(pbCommit);
        }
    }
}
