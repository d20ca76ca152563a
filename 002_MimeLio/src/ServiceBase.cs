/*
 * Base for services that derive a business type and a business key from a call's first argument.
 * Subclasses override the two protected hooks; when the argument is a BaseViewModel and the hook
 * returns empty, the value falls back to the mapped entity: its table name for the type, or its
 * primary-key value for the key.
 */
using System;
using System.Linq;
using AlvaTo.Models;
using AutoMapper;
using EVMETOR.Core.Data.Mapping;
using EVMETOR.Core.Data;

namespace MimeLio
{
	public abstract class ServiceBase
	{
		public string ObtainBusinessType(object firstArgument) {
			string businessType = string.Empty;
			var viewModel = firstArgument as BaseViewModel;
			if (viewModel != null) {
				Type entityType = viewModel.GetMappedEntityType();

				businessType = GetBusinessType(viewModel);

				//未获取到BusinessType时，取ViewModel映射的Entity的表名作为BusinessType
				if (string.IsNullOrEmpty(businessType) && entityType != null) {
					businessType = GetEntityTableName(entityType);
				}

				return businessType;
			} else {
				businessType = GetBusinessType(firstArgument);
				return businessType;
			}
		}

		public static IDatabaseHelper InitDbHelper() {
			// Creates a new helper on each call, with CommandTimeout set to 600, over the
			// configured connection string.
			return new MsSqlHelper(Config.Instance.DbConnectionString) { CommandTimeout = 600 };
		}

		protected virtual string GetBusinessType(object firstArgument) {
			return string.Empty;
		}

		protected string GetEntityTableName(Type entityType) {
			var entityMapping = EntityMappingCollection.Mappings[entityType.FullName];
			// An empty string is returned when the lookup gives null.
			if (entityMapping != null) {
				return entityMapping.TableName;
			}
			return string.Empty;
		}

		/// <summary>
		/// 根据ViewModel（必须映射）拿到其业务主键
		/// </summary>
		/// <param name="firstArgument"></param>
		/// <returns></returns>
		public string ObtainBusinssKey(object firstArgument) {
			string key = string.Empty;

			var viewModel = firstArgument as BaseViewModel;
			if (viewModel != null) {
				Type entityType = viewModel.GetMappedEntityType();
				key = GetBusinssKey(viewModel);

				//在ViewModel上没找到businessKey，取映射实体的主键值
				if (string.IsNullOrEmpty(key) && entityType != null) {
					EntityMapping entityMapping = EntityMappingCollection.Mappings[entityType.FullName];

					// Uses the first AutoMapper map whose source is exactly the view model's
					// runtime type, then maps to its destination so the key is read from a real
					// entity.
					var typeMap = Mapper.Configuration.GetAllTypeMaps().Where(m => m.SourceType == viewModel.GetType()).FirstOrDefault();

					if (typeMap != null) {
						object entity = Mapper.Map(viewModel, typeMap.SourceType, typeMap.DestinationType);

						PropertyMapping pm = entityMapping.PropertyMappingCollection.Where(p => p.IsPrimaryKey).FirstOrDefault();

						object primaryKey = pm.Property.GetValue(entity, null);
						// A null primary-key value leaves the result empty.
						if (primaryKey != null) {
							key = primaryKey.ToString();
						}


					}
				}
			} else {
				key = GetBusinssKey(firstArgument);
			}

			return key;
		}

		protected virtual string GetBusinssKey(object firstArgument) {
			return string.Empty;
		}
	}
}
