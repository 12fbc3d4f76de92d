/*
 * Carries one DataRow of field values as a workflow argument for loading from a dataset.
 */
namespace wkfmysql
{
   // Argument classes

   internal class CLoadFromDataset : WkfHelper.IArgument
   {
      private System.Data.DataRow _Fields;
      public System.Data.DataRow Fields
      {
         get
         {
            return this._Fields;
         }
         set
         {
            this._Fields = value;
         }
      }
   }
}
