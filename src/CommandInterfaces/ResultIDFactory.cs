using System;

namespace CommandInterfaces
{
    /// <summary>
    /// Makes and tests the GUIDs that identify results.
    /// </summary>
    public static class ResultIDFactory
    {
        public static Guid CreateNullGuid()
        {
            return Guid.Empty;
        }

        public static bool IsNullGuid(Guid ID)
        {
            return ID == Guid.Empty;
        }

        public static Guid CreateUniqueID()
        {
            return Guid.NewGuid();
        }
    }
}
