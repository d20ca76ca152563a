/*
 * Finds the destination type that AutoMapper's configuration maps a view model type to, given
 * either a generic type argument or a model instance's runtime type.
 */
using System;
using System.Linq;
using AlvaTo.Models;

namespace MimeLio
{
    public static class Extensions
    {
        public static Type GetMappedEntityType<M>() where M : BaseViewModel
        {
            var mappers = AutoMapper.Mapper.Configuration.GetAllTypeMaps();
            // The first type map with this exact source type wins. Maps declared for base types
            // are not considered, and null means no map exists.
            var destMapper = mappers.Where(m => m.SourceType == typeof(M)).FirstOrDefault();
            if (destMapper == null)
            {
                return null;
            }
            return destMapper.DestinationType;
        }
        public static Type GetMappedEntityType(this BaseViewModel model)
        {
            if (model == null)
            {
                return null;
            }
            Type srcType = model.GetType();
            var mappers = AutoMapper.Mapper.Configuration.GetAllTypeMaps();
            // Matches on the runtime type, so a derived model matches only maps registered for
            // that derived type.
            var destMapper = mappers.Where(m => m.SourceType == srcType).FirstOrDefault();
            if (destMapper == null)
            {
                return null;
            }
            return destMapper.DestinationType;
        }
    }
}
