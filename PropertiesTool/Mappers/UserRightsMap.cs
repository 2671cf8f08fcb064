/*
 * Maps each UserRightSchema value to the UserRights member of the same name using an explicit
 * switch.
 */
using Riok.Mapperly.Abstractions;
using PropertiesTool.Schemes;
using PropertiesTool.Licensing;
using System;

namespace PropertiesTool.Mappers
{
    [Mapper(EnumMappingStrategy = EnumMappingStrategy.ByName)]
    public static partial class UserRightsMap
    {
        public static UserRights Convert(UserRightSchema schema)
        {
            // The four named values map one to one. Any other value, such as an integer cast
            // outside that range, throws ArgumentOutOfRangeException carrying the offending value.
            UserRights userRights = schema switch
            {
                UserRightSchema.Administrator => UserRights.Administrator,
                UserRightSchema.BimManager => UserRights.BimManager,
                UserRightSchema.BimModeler => UserRights.BimModeler,
                UserRightSchema.BimCoordinator => UserRights.BimCoordinator,
                _ => throw new ArgumentOutOfRangeException(nameof(schema), schema, "The value of enum UserRightSchema is not supported"),
            };
            return userRights;
        }
    }
}
