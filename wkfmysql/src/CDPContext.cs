/*
 * Holds the connection that a data provider operation works on, passed along as a workflow
 * argument.
 */
using WkfHelper;

namespace wkfmysql
{
   // Arguments classes

   public class CDPContext : WkfHelper.IArgument
   {
      private WkfHelper.IConnection _Connection;
      public WkfHelper.IConnection Connection
      {
         get
         {
            return this._Connection;
         }
         set
         {
            this._Connection = value;
         }
      }
   }
}
