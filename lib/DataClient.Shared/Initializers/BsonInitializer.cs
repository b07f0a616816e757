using caltevia.Common.Core.Logging;
using LiteDB;

namespace Caltevia.Empower.DataClient.Shared.Initializers;

/// <summary>
/// Sets up LiteDB's global mapper once, before any database is opened.
/// </summary>
public static class BsonInitializer
{
    /// <summary>
    /// Strings are stored as they are: LiteDB would otherwise trim them and store empty strings as null.
    /// </summary>
    public static void Initialize(ILogWrapper logWrapper)
    {
        BsonMapper.Global.TrimWhitespace = false;
        BsonMapper.Global.EmptyStringToNull = false;

        logWrapper.Trace("Bson mapper initialized.");
    }
}
