using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// APIConnector and the registry are static: tests that use them run one after another.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}
