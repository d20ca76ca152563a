/*
 * Extension methods on IDatabaseHelper that connect view models, entities and SQL tables. They use
 * AutoMapper type maps to get from a view model to its entity, and EntityMappingCollection to get
 * from an entity to its table SQL. Update and Delete build a dictionary of SQL text to parameters
 * for a master row and its child lists, then pass the whole set to ExecuteNonQuery in one call.
 * GroupedPaginationQuery works over a single SqlConnection: it copies a query into a temporary
 * table, adds subtotal rows to it, reads one page back, and then drops the table.
 */
using AutoMapper;
using EVMETOR.Core;
using EVMETOR.Core.Data;
using EVMETOR.Core.Data.Mapping;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using AlvaTo.Models;

namespace MimeLio
{
    public static class DatabaseHelperExtension
    {
        /// <summary>
        /// Name of the ROW_NUMBER column that GroupedPaginationQuery adds to its temp table. That
        /// column orders detail rows within a group and places each subtotal row after its group.
        /// </summary>
        public static readonly string GroupIndexColumnName = "GroupIndex";

        /// <summary>  
        /// 查询实体全部数据并转换为List 集合  
        /// </summary>  
        /// <typeparam name="T">类型</typeparam>  
        /// <param name="helper">数据库帮助类</param>  
        /// <returns>T</returns>  
        public static IList<T> GetAll<T>(this IDatabaseHelper helper) where T : BaseEntity, new()
        {
            // The mapping registry is keyed by the entity's full type name, so an entity with no
            // registered mapping gets an empty list and no query is run.
            string type = typeof(T).FullName;
            EntityMapping mapping = EntityMappingCollection.Mappings[type];
            if (mapping == null)
            {
                return new List<T>();
            }

           // SelectSql comes from the entity mapping and runs as plain text with no parameters, so
           // it returns every row the mapping selects.
           DataTable dataTable = helper.ExecuteQueryAsDataTable(mapping.SelectSql,CommandType.Text);
            //执行转换  
            try
            {
                return dataTable.ToList<T>();
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("实体类型[{0}]转换失败:", typeof(T).FullName), ex);
                return dataTable.ToList<T>();
            }
        }

        /// <summary>
        /// Runs caller-supplied SQL and converts each row into an instance of the runtime type. The
        /// entity mapping is checked only to decide whether to run the query; its SQL is not used.
        /// </summary>
        public static IList<object> ExecuteQueryAsList(this IDatabaseHelper helper, Type type, string cmdText, CommandType cmdType, params DbParameter[] paras)
        {
            EntityMapping mapping = EntityMappingCollection.Mappings[type.FullName];
            if (mapping==null)
            {
                return new List<object>();
            }
            // The whole result is loaded into a DataTable first, and a reader over that table is
            // then handed to DataReaderConverter.
            var dt = helper.ExecuteQueryAsDataTable(cmdText, cmdType, paras);
            try
            {
                return DataReaderConverter.ToList(dt.CreateDataReader(), type).ToList();
            }
            catch (Exception ex)
            {
                // A conversion failure is logged and becomes an empty list, so callers cannot tell
                // it apart from a query that found no rows.
                Logger.Error(string.Format("类型[{0}]转换失败:", type.FullName), ex);
                return new List<object>();
            }
        }

        /// <summary>
        /// 单个实体模型数据更新
        /// </summary>
        public static IDictionary<string, DbParameter[]> ResolveModelUpdateCommand<M>(this IDatabaseHelper helper, M model) where M:BaseViewModel
        {
            
            // Finds the first AutoMapper map whose source is the view model type. Its destination
            // is the entity type used for every SQL statement built below.
            TypeMap mapInfo = Mapper.Configuration.GetAllTypeMaps().Where(m => m.SourceType == typeof(M)).FirstOrDefault();
            if (mapInfo == null)
            {
                throw new InvalidOperationException(string.Format("更新数据失败:找不到模型[{0}]的实体映射", typeof(M).FullName));
            }

            object entity = Mapper.Map(model, mapInfo.SourceType, mapInfo.DestinationType);
            EntityMapping entityMapping = EntityMappingCollection.Mappings[mapInfo.DestinationType.FullName];
            if (entityMapping == null)
            {
                throw new InvalidOperationException(string.Format("更新数据失败:找不到实体[{0}]的DB映射", mapInfo.DestinationType.FullName));
            }

            // Keys are SQL texts and values are their parameters. Because Dictionary.Add throws on
            // a repeated key, every statement added must have distinct text; the renaming further
            // down exists for this reason.
            Dictionary<string, DbParameter[]> results = new Dictionary<string, DbParameter[]>();
            // The master row's UPDATE comes first. Its parameters are filled from the mapped
            // entity, matched to the placeholders found in the SQL.
            var updateSql = entityMapping.GetUpdateSql();
            var parameters = helper.GetParametersFromEntity(entity, updateSql);
            results.Add(updateSql, parameters);
                
            

            // Child collections are the view model's properties declared exactly as IList<T>,
            // where T derives from BaseViewModel. Properties typed as List<T> or IEnumerable<T>
            // are not picked up.
            var subModels = typeof(M).GetProperties().Where(p => p.PropertyType.IsGenericType
                            && p.PropertyType.GetGenericTypeDefinition() == typeof(IList<>)
                            && (typeof(BaseViewModel)).IsAssignableFrom(p.PropertyType.GetGenericArguments().First())
            );
            // The master's first primary-key column is the link to each child table. Child rows
            // are found by a column with the same name.
            PropertyMapping masterPrimaryKey = entityMapping.PropertyMappingCollection.Where(m => m.IsPrimaryKey).FirstOrDefault();
            foreach (var p in subModels)
            {
                // For each child list, the element type must map through AutoMapper to a
                // BaseEntity type, and that type must have a DB mapping; otherwise the whole
                // update throws before anything runs.
                var srcType = p.PropertyType.GetGenericArguments().First();
                TypeMap subMap = Mapper.Configuration.GetAllTypeMaps().Where(m => m.SourceType == srcType && typeof(BaseEntity).IsAssignableFrom(m.DestinationType)).FirstOrDefault();
                if (subMap == null)
                {
                    throw new InvalidOperationException(string.Format("更新数据失败:找不到模型[{0}]的实体映射", typeof(M).FullName));
                }

                EntityMapping subEntityMapping = EntityMappingCollection.Mappings[subMap.DestinationType.FullName];
                if (subEntityMapping == null)
                {
                    throw new InvalidOperationException(string.Format("更新数据失败:找不到实体[{0}]的DB映射", subMap.DestinationType.FullName));
                }
                
                // A child primary-key column whose name matches the master key, ignoring case, is
                // preferred. Failing that, any child column with that name is accepted; if several
                // match, SingleOrDefault throws.
                List<PropertyMapping> relationshipModels = subEntityMapping.PropertyMappingCollection.Where(m => m.IsPrimaryKey).ToList();
                var relationshipProperty = relationshipModels.Where(m => m.ColumnName.Equals(masterPrimaryKey.ColumnName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();
                if (relationshipProperty == null)
                {
                    relationshipProperty = subEntityMapping.PropertyMappingCollection.Where(m => m.ColumnName.Equals(masterPrimaryKey.ColumnName, StringComparison.CurrentCultureIgnoreCase)).SingleOrDefault();
                }
                if (relationshipProperty == null)
                {
                    throw new InvalidOperationException(string.Format("更新实体明细时找不到关联的引用关系.主表:{0}.{1},从表:{2}", entityMapping.TableName, masterPrimaryKey.ColumnName, subEntityMapping.TableName));
                }

                //从表数据只采用先删后增的方式
                IEnumerable<BaseViewModel> subModel = p.GetValue(model, null) as IEnumerable<BaseViewModel>;
                // A null child list leaves that child table untouched. An empty list still adds
                // the DELETE, so all existing child rows of the master are removed.
                if (subModel != null)
                {
                    // Deletes child rows using the master's own primary-key WHERE clause, so the
                    // child column must carry the same name as the master key. The parameters come
                    // from the master entity.
                    string deleteSql = string.Format("DELETE FROM [{0}] WHERE {1}", subEntityMapping.TableName, entityMapping.CreatePrimaryKeyWhereClause());
                    DbParameter[] deleteParams = helper.GetParametersFromEntity(entity, deleteSql);
                    results.Add(deleteSql, deleteParams);

                    if (subModel.Count() > 0)
                    {
                        int index = 0;
                        foreach (var subItem in subModel)
                        {
                            var subEntity = Mapper.Map(subItem, subMap.SourceType, subMap.DestinationType);
                            
                            // A child row is left out when any of its primary-key properties is
                            // null, or is an empty string on a string property.
                            bool hasEmptyField = relationshipModels.Any(prop => {
                                var v = prop.Property.GetValue(subEntity, null);
                                return v == null || (prop.Property.PropertyType == typeof(string) && string.IsNullOrEmpty(v.ToString()));
                            });

                            if (!hasEmptyField)//如果实体行主键字段都不空
                            {
                                // Every child row shares the same INSERT text. The first
                                // placeholder is given a suffix with a running index so that each
                                // row gets a distinct dictionary key. For example, @Id becomes
                                // @Id_0, then @Id_1.
                                string insertSql = subEntityMapping.InsertSql;
                                var args = MsSqlHelper.FindQueryParmeters(subEntityMapping.InsertSql);
                                insertSql = insertSql.Replace(args.First(), string.Format("{0}_{1}", args.First(), index.ToString()));
                                // Parameters are built from the unaltered InsertSql, so their
                                // names still match the original placeholder. The matching one is
                                // renamed to the suffixed name just below.
                                var insertParams = helper.GetParametersFromEntity(subEntity, subEntityMapping.InsertSql);

                                var param = insertParams.Where(m => m.ParameterName == args.First().ToString()).SingleOrDefault();
                                param.ParameterName = string.Format("{0}_{1}", args.First(), index.ToString());
                                results.Add(insertSql, insertParams);
                                // The index advances only for rows that were added, so the
                                // suffixes stay consecutive even when some rows are skipped.
                                index++;
                            }

                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// A null model returns false without touching the database. Mapping errors from
        /// ResolveModelUpdateCommand propagate as InvalidOperationException instead of returning
        /// false.
        /// </summary>
        public static bool Update<M>(this IDatabaseHelper helper,M model) where M:BaseViewModel
        {
            if (model==null)
            {
                return false;
            }

            IDictionary<string, DbParameter[]> commands = ResolveModelUpdateCommand<M>(helper, model);

            // All statements collected for the master and its child lists go to the helper
            // together in one call, with 60 passed as the second argument.
            return helper.ExecuteNonQuery(commands, 60);

            
        }

        /// <summary>
        /// Unlike Update, a missing mapping here is logged and returns false rather than throwing.
        /// </summary>
        public static bool Delete<M>(this IDatabaseHelper helper, M model) where M : BaseViewModel
        {
            if (model == null)
            {
                return false;
            }

            TypeMap mapInfo = Mapper.Configuration.GetAllTypeMaps().Where(m => m.SourceType == typeof(M)).FirstOrDefault();
            if (mapInfo == null)
            {
                Logger.Error(string.Format("删除数据失败:找不到模型[{0}]的实体映射", typeof(M).FullName));
                return false;
            }

            object entity = Mapper.Map(model, mapInfo.SourceType, mapInfo.DestinationType);
            EntityMapping entityMapping = EntityMappingCollection.Mappings[mapInfo.DestinationType.FullName];
            if (entityMapping == null)
            {
                Logger.Error(string.Format("删除数据失败:找不到实体[{0}]的实体DB映射", mapInfo.DestinationType.FullName));
                return false;
            }

            Dictionary<string, DbParameter[]> results = new Dictionary<string, DbParameter[]>();
            // The master's DELETE statement and its parameters are prepared here, but they are
            // added to the command set only after every child delete.
            var deleteSql = entityMapping.DeleteSql;
            var parameters = helper.GetParametersFromEntity(entity, deleteSql);

            var subModels = typeof(M).GetProperties().Where(p => p.PropertyType.IsGenericType
                    && p.PropertyType.GetGenericTypeDefinition() == typeof(IList<>)
                    && (typeof(BaseViewModel)).IsAssignableFrom(p.PropertyType.GetGenericArguments().First())
            );
            PropertyMapping masterPrimaryKey = entityMapping.PropertyMappingCollection.Where(m => m.IsPrimaryKey).FirstOrDefault();
            foreach (var p in subModels)
            {
                var srcType = p.PropertyType.GetGenericArguments().First();
                TypeMap subMap = Mapper.Configuration.GetAllTypeMaps().Where(m => m.SourceType == srcType && typeof(BaseEntity).IsAssignableFrom(m.DestinationType)).FirstOrDefault();
                if (subMap == null)
                {
                    Logger.Error(string.Format("删除数据失败:找不到模型[{0}]的实体映射", typeof(M).FullName));
                    return false;
                }

                EntityMapping subEntityMapping = EntityMappingCollection.Mappings[subMap.DestinationType.FullName];
                if (subEntityMapping == null)
                {
                    Logger.Error(string.Format("删除数据失败:找不到实体[{0}]的DB映射", subMap.DestinationType.FullName));
                    return false;
                }
                var relationshipProperty = subEntityMapping.PropertyMappingCollection.Where(m => m.IsPrimaryKey && m.ColumnName.Equals(masterPrimaryKey.ColumnName, StringComparison.CurrentCulture)).FirstOrDefault();

                // One delete per child table, keyed on the master's primary-key WHERE clause and
                // filled from the master entity. Every child list property produces this delete,
                // whether the list is null or not.
                string deleteSubSql = string.Format("DELETE FROM [{0}] WHERE {1}", subEntityMapping.TableName, entityMapping.CreatePrimaryKeyWhereClause());
                DbParameter[] deleteSubParams = helper.GetParametersFromEntity(entity,deleteSubSql);
                results.Add(deleteSubSql, deleteSubParams);
                IEnumerable<BaseViewModel> subModel = p.GetValue(model, null) as IEnumerable<BaseViewModel>;
                if (subModel != null)
                {
                    int length = subModel.Count();
                }
            }

            
            
            
            // The master delete is the last entry added, after all the child deletes.
            results.Add(deleteSql, parameters);
            return helper.ExecuteNonQuery(results, 60);
        }


        /// <summary>
        /// Fills queryModel.PageData with one page of rows, queryModel.Subtotal with the sum rows
        /// and queryModel.TotalRowCount with the row count. When showGroupRow is set, one subtotal
        /// row is also placed after each group's detail rows.
        /// </summary>
        public static void GroupedPaginationQuery(this IDatabaseHelper dbHelper, PaginationQueryModel queryModel, bool showGroupRow = false)
        {
            // A global temp table (##) with a GUID suffix, so concurrent calls get different table
            // names while all of them share this one connection.
            string tempTable = string.Format("##temp_{0}", Guid.NewGuid().ToString("N"));

            SqlConnection conn = new SqlConnection(dbHelper.ConnectionString);
            try
            {

                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // The cast requires the helper to be an MsSqlHelper so that its CommandTimeout can
                // be read.
                cmd.CommandTimeout = (dbHelper as MsSqlHelper).CommandTimeout;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = string.Format("IF EXISTS(SELECT * FROM tempdb..sysobjects WHERE id = OBJECT_ID('tempdb..{0}')) BEGIN DROP TABLE {0} END", tempTable);
                cmd.ExecuteNonQuery();

                if (showGroupRow)
                {
                    // Numbers rows within each group, or within each distinct OrderByField value
                    // when GroupField is empty, and marks every copied row with IsSubtotalRow 0.
                    // SELECT INTO creates the temp table from the query's own columns.
                    cmd.CommandText = string.Format(
                        @"WITH temp AS ( {0} ) SELECT  ROW_NUMBER() OVER(PARTITION BY temp.{1} ORDER BY temp.{2}) AS {3}, 0 AS {4}, temp.* INTO {5} FROM temp"
                        , queryModel.SelectSql
                        , string.IsNullOrEmpty(queryModel.GroupField) ? queryModel.OrderByField : queryModel.GroupField
                        , queryModel.OrderByField
                        , GroupIndexColumnName
                        , "IsSubtotalRow"
                        , tempTable
                        );
                }
                else
                {
                    cmd.CommandText = string.Format(
                        @"WITH temp AS ( {0} ) SELECT  ROW_NUMBER() OVER(ORDER BY temp.{1}) AS {2}, 0 AS {3}, temp.* INTO {4} FROM temp"
                        , queryModel.SelectSql
                        , queryModel.OrderByField
                        , GroupIndexColumnName
                        , "IsSubtotalRow"
                        , tempTable
                        );
                }
                cmd.Parameters.Clear();
                if (queryModel.Parameters != null && queryModel.Parameters.Count > 0)
                {
                    cmd.Parameters.AddRange(queryModel.Parameters.ToArray());
                }
                // The affected-row count of SELECT INTO is the number of detail rows, and it is
                // used later for TotalRowCount.
                int recordsCount = cmd.ExecuteNonQuery();

                // The 1=2 filter returns no rows, so schema receives only the temp table's column
                // names and types.
                cmd.CommandText = string.Format("SELECT * FROM {0} WHERE 1=2", tempTable);
                cmd.Parameters.Clear();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable schema = new DataTable();
                da.Fill(schema);


                DataTable dtGroup = new DataTable();
                string sumSelect = string.Empty;
                if (queryModel.SubtotalFields != null && queryModel.SubtotalFields.Count() > 0)
                {
                    // Builds, for example, SUM(Qty) AS Qty, SUM(Amount) AS Amount. Each sum keeps
                    // its field's name so that it lines up with the detail column.
                    sumSelect = queryModel.SubtotalFields.Select(f => string.Format("SUM({0}) AS {0}", f, f)).Aggregate((s1, s2) => s1 + ", " + s2);
                }
                

                if (showGroupRow)
                {
                    // One row per group holding the group's largest GroupIndex and its sums, plus
                    // a grand-total row labelled 合计 with GroupIndex 100000 over the whole table.
                    sumSelect = string.Format("SELECT {0}, MAX({1}) AS {1}{2} FROM {3} GROUP BY {0} UNION ALL SELECT '合计' AS {0}, 100000 AS {1}{2} FROM {3}", queryModel.GroupField, GroupIndexColumnName, string.IsNullOrWhiteSpace(sumSelect) ? string.Empty : ", " + sumSelect, tempTable);
                    cmd.CommandText = sumSelect;
                    cmd.Parameters.Clear();
                    da.Fill(dtGroup);
                }
                else if (!string.IsNullOrWhiteSpace(sumSelect))
                {
                    // Without group rows there is a single grand-total row, labelled 合计 in
                    // GroupField when one is set. This query runs only when subtotal fields exist.
                    sumSelect = string.Format("SELECT {0}100000 AS {1}, {2} FROM {3}", string.IsNullOrWhiteSpace(queryModel.GroupField) ? string.Empty : string.Format("'合计' AS {0}, ", queryModel.GroupField), GroupIndexColumnName, sumSelect, tempTable);
                    cmd.CommandText = sumSelect;
                    cmd.Parameters.Clear();
                    da.Fill(dtGroup);
                }

                // The temp table's columns that the sum rows lack, compared in upper case. These
                // columns get default values in the subtotal rows and are cleared afterwards.
                var tempFields = schema.Columns.OfType<DataColumn>().Select(c => c.ColumnName.ToUpper()).Except(dtGroup.Columns.OfType<DataColumn>().Select(c => c.ColumnName.ToUpper()));

                if (showGroupRow)
                {
                    var columns = string.Format("{0}, {1}", dtGroup.Columns.OfType<DataColumn>().Select(c => c.ColumnName).Aggregate((s1, s2) => s1 + ", " + s2), tempFields.Aggregate((s1, s2) => s1 + ", " + s2));
                    
                    // Columns present in the sum rows become parameters. Every other column gets a
                    // literal: '' for strings and unknown columns, 1 for IsSubtotalRow, GETDATE()
                    // for DateTime, and 0 otherwise.
                    string values = string.Format("{0}, {1}", dtGroup.Columns.OfType<DataColumn>().Select(c => string.Format("@{0}", c.ColumnName)).Aggregate((s1, s2) => s1 + ", " + s2), tempFields.Select(c => schema.Columns[c]).Select(c => { if (c == null || c.DataType == typeof(string)) return "''"; else if (c.ColumnName.Equals("IsSubtotalRow", StringComparison.CurrentCultureIgnoreCase)) return "1"; else if (c.DataType == typeof(DateTime)) return "GETDATE()"; else return "0"; }).Aggregate((s1, s2) => s1 + ", " + s2));

                    cmd.CommandText = string.Format("INSERT INTO {0}({1}) VALUES ({2})", tempTable, columns, values);
                    foreach (DataRow gRow in dtGroup.Rows)
                    {
                        // The grand-total row is not written to the temp table; only per-group
                        // subtotals are.
                        if (!gRow[queryModel.GroupField].ToString().Equals("合计"))
                        {
                            // The subtotal's GroupIndex is the group's maximum plus one, so it
                            // sorts after its group. For example, a group numbered 1 to 3 gets a
                            // subtotal with 4.
                            SqlParameter[] paras = dtGroup.Columns.OfType<DataColumn>().Select(c => new SqlParameter()
                            {
                                ParameterName = string.Format("@{0}", c.ColumnName),
                                Value = c.ColumnName.Equals(GroupIndexColumnName) ? (gRow[c].TryDecimal(0) + 1) : gRow[c],
                                SqlDbType = c.ColumnName.Equals(queryModel.GroupField, StringComparison.CurrentCultureIgnoreCase) ? SqlDbType.NVarChar : (c.DataType == typeof(int) ? SqlDbType.Int : SqlDbType.Decimal)
                            }).ToArray();

                            cmd.Parameters.Clear();
                            cmd.Parameters.AddRange(paras);
                            cmd.ExecuteNonQuery();
                        }

                    }

                    
                }

                // Grouped output is ordered by GroupField and then GroupIndex, which keeps each
                // subtotal directly under its rows. Otherwise rows are ordered by OrderByField and
                // then GroupIndex.
                string orderByClause = string.Empty;
                if (!showGroupRow)
                {
                    orderByClause = string.Format("{0}, {1}", queryModel.OrderByField, GroupIndexColumnName);
                }
                else
                {
                    orderByClause = string.IsNullOrEmpty(queryModel.GroupField) ? queryModel.OrderByField : string.Format("{0}, {1}", queryModel.GroupField, GroupIndexColumnName);
                }
                
                // PageIndex starts at 1. With PageIndex 3 and PageSize 20 the range is RowId 41 to
                // 60.
                if (queryModel.EnablePagination)
                {
                    cmd.CommandText = string.Format(@"WITH data AS (SELECT ROW_NUMBER() OVER(ORDER BY {0}) AS RowId, * FROM {1} ) SELECT * FROM data WHERE data.RowId BETWEEN {2} AND {3}",
                    orderByClause
                    , tempTable
                    , ((queryModel.PageIndex - 1) * queryModel.PageSize + 1).ToString()
                    , (queryModel.PageIndex * queryModel.PageSize).ToString());
                }
                else
                {
                    cmd.CommandText = string.Format(@"WITH data AS (SELECT ROW_NUMBER() OVER(ORDER BY {0}) AS RowId, * FROM {1} ) SELECT * FROM data ",
                    orderByClause
                    , tempTable);
                }

                DataTable dt = new DataTable();
                da.Fill(dt);
                // The temp table is dropped once the page has been read into memory; the later
                // steps work only on DataTables.
                cmd.CommandText = string.Format("IF EXISTS(SELECT * FROM tempdb..sysobjects WHERE id = OBJECT_ID('tempdb..{0}')) BEGIN DROP TABLE {0} END", tempTable);
                cmd.Parameters.Clear();
                cmd.ExecuteNonQuery();

                if (showGroupRow)
                {
                    // On subtotal rows, the group label moves to GroupTitleField and the
                    // detail-only columns are cleared, so the row shows just its title and the
                    // sums.
                    var rows = dt.Select(string.Format("{0}={1}", "IsSubtotalRow", "1"));
                    foreach (var row in rows)
                    {
                        var temp = row[queryModel.GroupField];
                        row[queryModel.GroupField] = DBNull.Value;
                        tempFields.ToList().ForEach(c =>
                        {
                            row[c] = DBNull.Value;
                        });
                        row[queryModel.GroupTitleField] = temp;
                        
                        row["IsSubtotalRow"] = true;
                       
                    }
                }

                // Subtotal rows count as rows. dtGroup holds one row per group plus the 合计 row, so
                // 50 detail rows in 4 groups give 54.
                queryModel.TotalRowCount = showGroupRow ? (recordsCount + dtGroup.Rows.Count - 1) : recordsCount;
                queryModel.PageData = dt;
                // Subtotal keeps the sum rows as queried, including the grand total.
                queryModel.Subtotal = dtGroup;
            }
            finally
            {
                if (conn != null)
                {
                    // Disposing the connection also closes it, and this runs even when one of the
                    // steps above throws.
                    conn.Dispose();
                }
            }
        }
        /// <summary>
        /// Expects the command to return at least two result sets: the page rows first, then the
        /// total count in the first cell of the second. Returns null with a count of 0 when there
        /// are fewer.
        /// </summary>
        public static DataTable GetPagedDataTable(this IDatabaseHelper helper, string cmdText, CommandType cmdType, out int recordCount, params DbParameter[] paras)
        {
            recordCount = 0;
            DataSet ds = helper.ExecuteQueryAsDataSet(cmdText, cmdType, paras);
            if (ds == null || ds.Tables.Count <= 1)
            {
                return null;
            }

            DataTable dt = ds.Tables[0];
            recordCount = Convert.ToInt32(ds.Tables[1].Rows[0][0]);
            return dt;
        }
    }
}
