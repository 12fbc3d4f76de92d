/*
 * The join list of a query (DbQuery.Joins) and the COM default interfaces named by the
 * parameter and sort-expression collections.
 */
namespace mrg
{
    public class DbJoinExpressions
    {
    }

    public interface IbDbParameters
    {
    }

    public interface IbDbSortExpressionList
    {
    }
}
