namespace PropertiesTool.Licensing;

/// <summary>
///     Represents the rights of a user based on his*her license.
/// </summary>
public enum UserRights
{
    /// <summary>
    ///     No rights or expired
    /// </summary>
    Expired = 0,

    /// <summary>
    ///     Trial user
    /// </summary>
    Trial = 1,

    /// <summary>
    ///     BIM Modeler license
    /// </summary>
    BimModeler = 2,

    /// <summary>
    ///     BIM Coordinator license
    /// </summary>
    BimCoordinator = 3,

    /// <summary>
    ///     BIM Manager license
    /// </summary>
    BimManager = 4,

    /// <summary>
    ///     Administrator license with all rights
    /// </summary>
    Administrator = 5
}
