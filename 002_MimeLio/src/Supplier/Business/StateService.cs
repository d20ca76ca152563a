/*
 * Implements IStateSercice with a single method that returns the fixed text "123" and touches no
 * data.
 */
using EVMETOR.Core.Data;
using System.Data.SqlClient;
using AlvaTo;
using AlvaTo.Models;
using AlvaTo.Models.BaseData;
using AlvaTo.Supplier.Business;
using AlvaTo.Utils;

namespace MimeLio.Supplier.Business
{
    public class StateService : ServiceBase,IStateSercice
    {
        public string TestMethod()
        {
            return "123";
        }
    }
}
