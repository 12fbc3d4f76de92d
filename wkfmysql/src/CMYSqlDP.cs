/*
 * Acts as the MySQL-typed data provider. Init wraps the supplied connector in a single
 * CConnection. GetDataSource hands out a new data source object of the requested kind, initialised
 * with that same connection. StartSession and EndSession pass straight through to the shared
 * connection. Init has to run before any other call, because every other method uses the
 * connection it stores.
 */
using System;
using wkflib;
using WkfHelper;

namespace wkfmysql
{

   public class CMYSqlDP : WkfHelper.IWkfDataHandler, wkflib.IDataProvider
   {

      private const System.String PROVIDER_TYPE = "MYSQL";
      /// <summary>
      /// Set only by Init and null until then, so calling GetDataSource, StartSession or EndSession
      /// first throws NullReferenceException.
      /// </summary>
      private WkfHelper.IConnection moConn;

      public System.String Type
      {
         get
         {
            return PROVIDER_TYPE;
         }
      }

      /// <summary>
      /// Builds a fresh object on every call, so two requests for the same kind return distinct
      /// instances, each given the currently stored connection through its Init.
      /// </summary>
      public System.Object GetDataSource(WkfHelper.DataSourceEnum peDataSource)
      {
         IDataSource oRetVal = null;
         if (peDataSource == DataSourceEnum.DS_WORKITEMS)
         {
            oRetVal = new CWorkitemsDP();
         } else if (peDataSource == DataSourceEnum.DS_WKFDEFINITIONS)
         {
            oRetVal = new CWkfDefinitionsDP();
         } else if (peDataSource == DataSourceEnum.DS_PROCESSPARAMS)
         {
            oRetVal = new CProcessParamsDP();
         } else if (peDataSource == DataSourceEnum.DS_WKFENGINE)
         {
            oRetVal = new CWkfEngineDP();
         } else if (peDataSource == DataSourceEnum.DS_ACTINSTANCE)
         {
            oRetVal = new CActivityInstanceDP();
         } else if (peDataSource == DataSourceEnum.DS_ACTIVITY)
         {
            oRetVal = new CActivitiesDP();
         } else if (peDataSource == DataSourceEnum.DS_ATTACH)
         {
            oRetVal = new CAttachmentDP();
         } else if (peDataSource == DataSourceEnum.DS_MESSAGE)
         {
            oRetVal = new CMessageDP();
         } else if (peDataSource == DataSourceEnum.DS_ACTINSTANCEDATA)
         {
            oRetVal = new CActivityInstanceDataDP();
         } else if (peDataSource == DataSourceEnum.DS_ACTPARAMBAG)
         {
            oRetVal = new CActivityParamBagDP();
         } else if (peDataSource == DataSourceEnum.DS_PIRELATEDDATA)
         {
            oRetVal = new CPIReleventDataDP();
         } else if (peDataSource == DataSourceEnum.DS_PROCINSTDATA)
         {
            oRetVal = new CProcInstDataDP();
         } else if (peDataSource == DataSourceEnum.DS_PATHINST)
         {
            oRetVal = new CPathInstanceDP();
         } else if (peDataSource == DataSourceEnum.DS_PROCINST)
         {
            oRetVal = new CProcInstanceDP();
         } else if (peDataSource == DataSourceEnum.DS_AIPROPERTY)
         {
            oRetVal = new CAIPropertyDataDP();
         } else if (peDataSource == DataSourceEnum.DS_ACTPROPBAG)
         {
            oRetVal = new CActivityPropertyBagDP();
         } else if (peDataSource == DataSourceEnum.DS_SPLITINST)
         {
            oRetVal = new CSplitInstanceDP();
         } else if (peDataSource == DataSourceEnum.DS_SWITCHES)
         {
            oRetVal = new CSwitchesDP();
         } else if (peDataSource == DataSourceEnum.DS_THREADINST)
         {
            oRetVal = new CThreadInstanceDP();
         } else if (peDataSource == DataSourceEnum.DS_TRANSITIONS)
         {
            oRetVal = new CTransitionsDP();
         } else if (peDataSource == DataSourceEnum.DS_CACHEITEM)
         {
            oRetVal = new CCacheItemsDP();
         }
         // Runs after the branch chain, so whichever data source was chosen gets the connection
         // from the most recent provider Init.
         oRetVal.Init(moConn);
         return oRetVal;
      }

      public void Init(wkflib.IDPConnector poDPConnector)
      {
         // Each call builds a new CConnection and replaces the stored one, which later
         // GetDataSource and session calls then use.
         CConnection oConn = new CConnection();
         oConn.Init(poDPConnector);
         moConn = oConn;
      }

      public void StartSession()
      {
         moConn.StartSession();
      }

      /// <summary>
      /// pbCommit is forwarded unchanged, and what it does depends on the connection.
      /// </summary>
      public void EndSession(Boolean pbCommit)
      {
         moConn.EndSession(pbCommit);
      }
   }
}
