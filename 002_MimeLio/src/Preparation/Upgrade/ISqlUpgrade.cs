/*
 * Declares SQL upgrade steps, each taking a list of command models: schema triggers, functions,
 * views, procedures and general SQL.
 */
using EVMETOR.Core.Data;
using System.Collections.Generic;

namespace MimeLio.Preparation.Upgrade
{
    public interface ISqlUpgrade
    {
        void SchemaTriggersUpdate(List<SqlCommandModel> dic);

        void FunctionsUpdate(List<SqlCommandModel> dic);
        void ViewUpdate(List<SqlCommandModel> dic);
        void ProceduresUpdate(List<SqlCommandModel> dic);

        void SqlUpdate(List<SqlCommandModel> dic);
    }
}
