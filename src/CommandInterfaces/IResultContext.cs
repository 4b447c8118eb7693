using System;

namespace CommandInterfaces
{
    /// <summary>
    /// The host program's register of the results that commands declare.
    /// </summary>
    public interface IResultContext
    {
        bool AddResultComposite(string CategoryID, Guid ResultID, ICommandInterface Composite);

        bool GetResultItem(string CategoryID, Guid ResultID, ref ICommandInterface Item);

        bool DeclareSingleResult(ref Guid DataID, string Category, string ParameterName);
    }
}
